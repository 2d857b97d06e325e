// Stand-in for the studio kit's screen fader: there is no screen to fade, so the chain only loads
// the named scene through the engine.
using UnityEngine.SceneManagement;

public class Fader
{
    public static Fader Instance { get; } = new Fader();

    public Fader FadeIn(float seconds) => this;

    public Fader LoadLevel(string scene)
    {
        SceneManager.LoadScene(scene);
        return this;
    }

    public Fader FadeOut(float seconds) => this;
}
