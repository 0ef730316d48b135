/*
 * Settings dialog that wires the music switch and volume slider to MusicPlayer, lets the sound
 * switch enable or lock its slider, and handles the quit and close buttons. Start loads the stored
 * music volume before subscribing, and OnDestroy unsubscribes from both switches. Quit is
 * forwarded to EventQuitPressed subscribers, while close only deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
	public delegate void QuitButtonDelegate();

	public event QuitButtonDelegate EventQuitPressed;

    [SerializeField] private SwitchButton musicSwitch;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private SwitchButton soundSwitch;
    [SerializeField] private Slider soundSlider;
    [SerializeField] private Button quitButton;
	[SerializeField] private Button closeButton;

	// Use this for initialization
	void Start()
    {
        // Loading before the listeners are added means setting the slider does not echo back
        // through MusicSliderChanged.
        LoadSettings();

		musicSwitch.EventValueChanged += MusicSwitchChanged;
        musicSlider.onValueChanged.AddListener(MusicSliderChanged);

		soundSwitch.EventValueChanged += SoundSwitchChanged;
        soundSlider.onValueChanged.AddListener(SoundSliderChanged);

		quitButton.onClick.AddListener (QuitButtonPressed);
		closeButton.onClick.AddListener (Close);
    }

    void OnDestroy()
    {
		musicSwitch.EventValueChanged -= MusicSwitchChanged;
		soundSwitch.EventValueChanged -= SoundSwitchChanged;
    }

	void LoadSettings()
	{
		musicSlider.value = MusicPlayer.GetVolume ();
	}

	public void MusicSwitchChanged(bool isOn)
	{
		// The slider is locked while music is off.
		musicSlider.interactable = isOn;
		if (isOn) {
			MusicPlayer.Resume();
		} else {
			MusicPlayer.Pause();
		}
	}

    public void MusicSliderChanged(float value)
	{
		MusicPlayer.SetVolume (value);
	}

	public void SoundSwitchChanged(bool isOn)
	{
		soundSlider.interactable = isOn;
	}

	public void SoundSliderChanged(float value)
	{
		Debug.Log("Sound slider");
	}

	public void QuitButtonPressed()
	{
		// No subscribers means nothing to invoke.
		if (EventQuitPressed != null) {
			EventQuitPressed.Invoke ();
		}
	}

	public void Open()
	{
		gameObject.SetActive (true);
	}

	public void Close()
	{
		gameObject.SetActive (false);
	}
}
