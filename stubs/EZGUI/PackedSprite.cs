// Stand-in for SpriteManager 2's PackedSprite: an atlas sprite (see SpriteRoot).
public class PackedSprite : AutoSpriteBase
{
}
