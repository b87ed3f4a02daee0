/*
 * Shows a boolean as two buttons, only one of them active at a time. Clicking the visible off
 * button turns the toggle on, and the on button turns it off, each click firing onValueChanged.
 * Setting isOn from code swaps the buttons without firing the event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonToggle : MonoBehaviour
{
    public Button offButton;
    public Button onButton;

    [SerializeField]
    private bool m_isOn;

    [System.Serializable]
    public class ButtonToggleEvent : UnityEvent<bool>
    {
    }

    public ButtonToggleEvent onValueChanged = new ButtonToggleEvent();

    public bool isOn
    {
        get
        {
            return m_isOn;
        }
        set
        {
            Set(value);
        }
    }

    void Awake()
    {
        offButton.gameObject.SetActive(!m_isOn);
        onButton.gameObject.SetActive(m_isOn);
    }

    void Start()
    {
        // Listeners are added after Awake has matched button visibility to the serialized m_isOn.
        offButton.onClick.AddListener(() => { if (!m_isOn) { isOn = true; onValueChanged.Invoke(true); } });
        onButton.onClick.AddListener(() => { if (m_isOn) { isOn = false; onValueChanged.Invoke(false); } });
    }
    void Set(bool v)
    {
        // Unchanged values return early and leave the buttons as they are.
        if (m_isOn == v) return;

        m_isOn = v;
        offButton.gameObject.SetActive(!v);
        onButton.gameObject.SetActive(v);
    }
}
