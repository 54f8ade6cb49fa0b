// Stand-in for Prime31's GPGPlayerInfo: the signed-in player's details; the game reads the name.
namespace Prime31
{
    public class GPGPlayerInfo
    {
        internal GPGPlayerInfo(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
    }
}
