/// <summary>
/// Declares the pair of callbacks an implementer receives when the game pauses and when it resumes.
/// </summary>
public interface IOGPausable{
	void OnGamePause();
	void OnGameResume();
}
