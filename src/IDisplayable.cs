/// <summary>
/// Contract for a type that takes data of type T through Display.
/// </summary>
public interface IDisplayable<T>
{
	void Display(T data);
}
