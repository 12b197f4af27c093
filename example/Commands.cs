/*
 * The player's commands, delivered the way the engine would: button presses as OnMouseDown and
 * OnMouseUp, the mouse position for steering, contacts as collision and trigger messages, keys,
 * the app going to the background and back; and `show`, which prints what is on screen.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class GameScene
{
    /// <summary>
    /// The button from the last successful press, which gets OnMouseUp on release; it is null when
    /// nothing is held or when the last press found no button.
    /// </summary>
    OButton m_pressed;

    /// <summary>Runs one command line, then one frame (wait runs as many frames as its seconds take).</summary>
    public void Run(string line)
    {
        // RemoveEmptyEntries makes repeated spaces harmless; a blank line yields no words and,
        // like a line starting with "#", runs nothing and no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) { return; }
        // The words after the command are rejoined with single spaces, so a multi-word id such as
        // "grid 5" reaches Press intact.
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            // Parsed with the invariant culture so "0.5" reads the same under any locale; a
            // non-number throws. Returns without the extra frame because Wait steps by itself.
            case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return;
            case "press": Press(rest); break;
            case "release": Release(); break;
            case "tap": Tap(rest); break;
            // Any word but "left" means right; on the 720 by 1280 screen the mouse goes to (180,
            // 640) or (540, 640).
            case "side": Input.SetMousePosition(new Vector3(Screen.width * (rest == "left" ? 0.25f : 0.75f), Screen.height * 0.5f, 0)); break;
            case "collide":
            case "trigger":
            // A missing name or part comes through as null, and a null part means the car itself.
            case "leave": Contact(words[0], words.ElementAtOrDefault(1), words.ElementAtOrDefault(2)); break;
            // Always Escape, whatever follows "key".
            case "key": Input.PressKey(KeyCode.Escape); break;
            case "pause": Host.ApplicationPause(true); break;
            case "resume": Host.ApplicationPause(false); break;
            // show and unknown commands return early, so they never advance the game.
            case "show": Show(); return;
            default: m_output.WriteLine("unknown command: " + line); return;
        }
        // Every other command gets exactly one frame so the game reacts before the next line is
        // read.
        Host.Step();
    }

    public void Wait(float seconds)
    {
        // Counts frames at 60 per second, rounded: 0.5 seconds gives 30 steps, 0.01 gives 1 (0.6
        // rounds up), and zero or negative seconds give none.
        for (int i = 0; i < Math.Round(seconds * 60); i++) { Host.Step(); }
    }

    /// <summary>The active button with that id, the shown popup's first.</summary>
    OButton FindButton(string id)
    {
        // Only active objects count, and several screens can share an id such as btn_back or
        // btn_play, hence the list.
        var buttons = Host.SceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<OButton>()).Where(b => b.m_buttonId == id).ToList();
        OPopupScene popup = GameMgr.shownPopup;
        // A match under the shown popup wins; otherwise, or when no popup is shown, the first
        // match in scene-object order is used.
        OButton button = buttons.FirstOrDefault(b => popup != null && b.GetComponentInParent<OPopupScene>() == popup) ?? buttons.FirstOrDefault();
        if (button == null) { m_output.WriteLine("no button " + id + " on screen"); }
        return button;
    }

    void Press(string id)
    {
        m_pressed = FindButton(id);
        // When no button matches, nothing is sent and the mouse button stays up.
        if (m_pressed == null) { return; }
        // The mouse button is set down before OnMouseDown, so the handler already sees it held.
        Input.SetMouseButton(true);
        m_pressed.SendMessage("OnMouseDown");
    }

    void Release()
    {
        // The mouse button is lifted even when nothing was pressed, and m_pressed is cleared so a
        // second release sends nothing.
        Input.SetMouseButton(false);
        if (m_pressed != null) { m_pressed.SendMessage("OnMouseUp"); }
        m_pressed = null;
    }

    void Tap(string id)
    {
        // The ad's open and close objects carry no OButton, so these ids call the cross-sell
        // script directly instead of going through Press.
        if (id == "ad_open" || id == "ad_close")
        {
            OGCrossSellPrefabScript ad = Object.FindObjectOfType<OGCrossSellPrefabScript>();
            if (ad == null || !ad.adCanvas.activeInHierarchy) { m_output.WriteLine("no ad on screen"); }
            else if (id == "ad_open") { ad.OpenButtonClicked(); }
            else { ad.CloseButtonClicked(); }
            return;
        }
        Press(id);
        if (m_pressed == null) { return; }
        // One frame between down and up, so a tap spans a frame; Run then adds another frame after
        // the release.
        Host.Step();
        Release();
    }

    /// <summary>
    /// Contact between the player car (or one of its parts: front, back, die, nearmiss) and the
    /// nearest active object of that name; both sides are told.
    /// </summary>
    void Contact(string kind, string name, string part)
    {
        // Find returns null for an unknown part name, which ends in the "nothing named" message.
        GameObject player = part == null ? Car : Car.transform.Find(part)?.gameObject;
        // Distance is measured to the car's root even when a part is given; the part itself is
        // excluded so it cannot touch itself.
        GameObject other = Host.SceneObjects
            .Where(go => go.activeInHierarchy && go.name == name && go != player)
            .OrderBy(go => Vector3.Distance(go.transform.position, Car.transform.position))
            .FirstOrDefault();
        if (player == null || other == null) { m_output.WriteLine("nothing named " + name + " to touch"); return; }
        if (kind == "collide")
        {
            // Each side receives a Collision2D built around the other object.
            player.SendMessage("OnCollisionEnter2D", new Collision2D(other));
            other.SendMessage("OnCollisionEnter2D", new Collision2D(player));
            return;
        }
        // Every kind other than "trigger" reaches this line only as "leave", which sends the exit
        // message.
        string message = kind == "trigger" ? "OnTriggerEnter2D" : "OnTriggerExit2D";
        player.SendMessage(message, Collider(other));
        other.SendMessage(message, Collider(player));
    }

    static Collider2D Collider(GameObject go)
    {
        // An object without a Collider2D gets one added and keeps it, so later contacts reuse it.
        return go.GetComponent<Collider2D>() ?? go.AddComponent<Collider2D>();
    }

    public void Show()
    {
        OPopupScene popup = GameMgr.shownPopup;
        Rigidbody2D body = Car.GetComponent<Rigidbody2D>();
        // The music is the first AudioSource on the audio manager, the one OAudioMgr plays music
        // on.
        AudioSource music = Singleton<OAudioMgr>.Instance.GetComponents<AudioSource>()[0];
        OGCrossSellPrefabScript ad = Object.FindObjectOfType<OGCrossSellPrefabScript>();
        m_output.WriteLine("popup: " + (popup == null ? "none" : popup.name));
        m_output.WriteLine(string.Format(CultureInfo.InvariantCulture, "car: {0} speed {1:F2} at {2}", Character.m_eState, body.velocity.magnitude, Car.transform.position));
        m_output.WriteLine(string.Format(CultureInfo.InvariantCulture, "music: {0} pitch {1:F2}{2}{3}", music.clip?.name, music.pitch, music.isPlaying ? "" : " stopped", music.mute ? " muted" : ""));
        m_output.WriteLine("cross-sell ad: " + (ad != null && ad.adCanvas.activeInHierarchy ? "shown" : "hidden"));
        // Lists, indented and in scene-object order, each active object that has an OLabel and
        // non-empty TextMesh text.
        foreach (GameObject go in Host.SceneObjects.Where(go => go.activeInHierarchy))
        {
            OLabel label = go.GetComponent<OLabel>();
            string text = label == null ? null : go.GetComponent<TextMesh>().text;
            if (!string.IsNullOrEmpty(text)) { m_output.WriteLine("  " + go.name + ": " + text); }
        }
    }
}
