using Bririnor;

namespace App.Client
{
    /// <summary>
    /// The logged-in user: login ID and the last login reply, whose KEY goes with every request.
    /// </summary>
    public class LoginSession
    {
        public LoginResponseData LoginData { get; private set; }
        public string UserID { get; private set; }
        public bool IsLogined { get; private set; }

        public string Key => LoginData?.Key;
        public string Name => LoginData?.Name;
        public string PhoneNumber => LoginData?.Phone;

        // The password is not kept; the login form remembers it through the options when IsSavePW.
        public void Login(string id, string password, LoginResponseData data)
        {
            UserID = id;
            LoginData = data;
            IsLogined = data != null;
        }

        public void Logout()
        {
            IsLogined = false;
            UserID = null;
            LoginData = null;
        }

        public void UpdateLoginData(LoginResponseData data)
        {
            if (LoginData == null)
                LoginData = data;
            else
                LoginData.UpdateFrom(data);
        }
    }
}
