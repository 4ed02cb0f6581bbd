/// <summary>
/// Kind of box (server ids 1..10; the sprites are Boxes/open_anim/box_{n}_...).
/// </summary>
public enum BoxType
{
    Amateur = 1,
    Goal = 9,
    SeasonEnd = 10
}
