using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A character as saved on the server: its id and the ids of the accessories it wears. The
    /// definition is rebuilt from the store catalogue by PlayerProfileMapper.
    /// </summary>
    [Serializable]
    public class CharacterProfile
    {
        public string id;
        public string[] accesoriesId = new string[0];
    }
}
