/// <summary>
/// Effects that FXController starts per weapon slot and stops together.
/// </summary>
public interface IFX
{
	void Play(int moduleId);
	void Stop();
}
