// Stand-in for EZ GUI / SpriteManager 2: a sprite whose frames come from a packed atlas.
public class AutoSpriteBase : SpriteRoot
{
}
