/*
 * Caches favorite phone entries on the client: LoadFrom replaces the list with server data and
 * marks it loaded, while ResetToUser replaces it with one entry built from the current user.
 */
using System.Collections.Generic;
using Bririnor;

namespace App.Client
{
	public class FavoritePhoneCache
	{
		public bool IsLoaded;

		public string Label;

		public int Revision;

		public bool IsReadOnly;

		public List<FavoritePhoneInfo> Phones = new List<FavoritePhoneInfo>();

		public FavoritePhoneCache()
		{
		}

		public void LoadFrom( FavoritePhonesData pData )
		{
			IsLoaded = true;
			Phones.Clear();
			IsReadOnly = pData.IsReadOnly;

			// A null list from the server leaves Phones empty, though IsLoaded is already true.
			if ( pData.PhoneInfo != null )
			{
				foreach ( FavoritePhoneInfo info in pData.PhoneInfo )
				{
					Phones.Add( info );
				}
			}
		}


		internal void ResetToUser()
		{
			Phones.Clear();
			Phones.Add( new FavoritePhoneInfo()
			{
				Name = AppState.User.Name,
				Phone = AppState.User.PhoneNumber,
				Priority = 0,
			} );
		}
	}
}
