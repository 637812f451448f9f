/// <summary>
/// Three named drawing states: None, Draw and Erase.
/// </summary>
public enum DrawMode
{
	None,
	Draw,
	Erase
}
