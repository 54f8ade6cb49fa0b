// Stand-in for SpriteManager 2's SimpleSprite: a sprite showing one area of its texture (see
// SpriteRoot).
public class SimpleSprite : SpriteRoot
{
}
