namespace App.Client
{
    /// <summary>
    /// Outcome of a login: the service's code, session key and message when it failed.
    /// </summary>
    public class ItemSetting
    {
        public bool Success { get; }
        public int Code { get; }
        public string Key { get; }
        public string Message { get; }

        public ItemSetting(bool success, int code, string key, string message)
        {
            Success = success;
            Code = code;
            Key = key;
            Message = message;
        }
    }
}
