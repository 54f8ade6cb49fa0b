/*
 * Record holding the key of one unlocked store item.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public class StoreUnlockedItemRegistry
    {
        public string Key { get; set; }

        public override string ToString()
        {
            return string.Format("[StoreUnlockedItemRegistry: Key={0}]", Key);
        }
    }

}
