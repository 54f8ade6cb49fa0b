/*
 * Contract for a social-network account. It covers logging in, optionally with publish permission,
 * logging out, and the user's ID, name and picture. It also fetches the user's picture, friend
 * IDs, and friends' pictures and names asynchronously, each delivering its result through a
 * callback. CleanPictureFriendsCache clears the cache of friends' pictures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Core.Interfaces
{
    public interface ISocial
    {
        bool IsLoggedIn { get; }
        bool PublishPermission { get; }
        string UserId { get; set; }
        string UserName { get; }

        void LoginAsync(Action<bool> actionResult);
        void LoginPublishAsync(Action<bool> actionResult);
        void Logout();

        Texture UserPicture { get; }

        void GetPictureAsync(Action<Texture> actionResult);
        List<string> Friends { get; }
        void GetFriendsAsync(int limit, Action<List<string>> actionResult);
        void GetPictureFriendAsync(string id, Action<Texture> actionResult);
        void GetFriendNameAsync(string id, Action<String> actionResult);

        void CleanPictureFriendsCache();
    }
}
