using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using UnityEngine;

namespace QuaraVio.Core.Map
{
    /// <summary>
    /// Keeps the single MapInfoList in the player preferences; every id reads and writes that one
    /// entry. Nothing saved yet reads as null, so the game's map writes its first save.
    /// </summary>
    public class RepositoryMapInfoList : IRepositoryMapInfoList
    {
        public const string MAP_INFO_KEY = "MapInfoList";

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Null when nothing is saved or the saved text cannot be read back.
        /// </summary>
        public IRepositoryEntityBase GetById(string id)
        {
            if (!PlayerPrefs.HasKey(MAP_INFO_KEY))
            {
                return null;
            }

            try
            {
                return JsonUtility.FromJson<MapInfoList>(PlayerPrefs.GetString(MAP_INFO_KEY));
            }
            catch (System.ArgumentException)
            {
                return null;
            }
        }

        public IList<IRepositoryEntityBase> GetCollection()
        {
            return new List<IRepositoryEntityBase> { GetById(string.Empty) };
        }

        public bool DeleteById(string id)
        {
            PlayerPrefs.DeleteKey(MAP_INFO_KEY);
            PlayerPrefs.Save();
            return true;
        }

        public bool Save(IRepositoryEntityBase element)
        {
            MapInfoList mapInfoList = element as MapInfoList;
            if (mapInfoList == null)
            {
                return false;
            }

            PlayerPrefs.SetString(MAP_INFO_KEY, JsonUtility.ToJson(mapInfoList));
            PlayerPrefs.Save();
            return true;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
