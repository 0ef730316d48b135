/*
 * Implements an on/off switch built from two Buttons. The on button sets the state to true and the
 * off button to false. The Image on this object shows the matching sprite. EventValueChanged fires
 * only when the state actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class SwitchButton : MonoBehaviour
{
    public delegate void ValueChangedDelegate(bool isOn);
    public event ValueChangedDelegate EventValueChanged;

    [SerializeField]
    private Button onButton;
    [SerializeField]
    private Button offButton;

    [SerializeField]
    private Sprite onSprite;
    [SerializeField]
    private Sprite offSprite;

    private Image buttonImage;

    /// <summary>
    /// Starts on; Start applies the matching sprite.
    /// </summary>
    private bool _on = true;

    public bool IsOn()
    {
        return _on;
    }

    // Use this for initialization
    void Start ()
    {
        if (onButton)
        {
            // Each listener passes a fixed value, so repeated presses of one side always request
            // the same state.
            onButton.onClick.AddListener(() =>
            {
                ButtonPressed(true);
            });
        }
        else
        {
            Debug.LogError("On button of the switch is null!");
        }

        if (offButton)
        {
            offButton.onClick.AddListener(() =>
            {
                ButtonPressed(false);
            });
        }
        else
        {
            Debug.LogError("Off button of the switch is null!");
        }

        buttonImage = GetComponent<Image>();
        UpdateSprite();
    }

    public void ButtonPressed(bool isOn)
    {
        // Pressing the side already active changes nothing and raises no event.
        if(_on != isOn)
        {
            _on = isOn;
            UpdateSprite();

            if(EventValueChanged != null)
            {
                EventValueChanged(_on);
            }
        }
    }

    void UpdateSprite()
    {
        // Relies on buttonImage, which is only fetched in Start.
        buttonImage.sprite = _on ? onSprite : offSprite;
    }
}
