/*
 * A lobby panel with a connect button and two input fields. Awake fills the name field with a
 * default, and ConnectSvr checks that both fields are non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyConnectionPanel : MonoBehaviour
{
    [SerializeField]
    private Button m_ConnectButton;
    [SerializeField]
    private InputField m_QQField;
    [SerializeField]
    private InputField m_NameField;


    public void Awake()
    {
        m_NameField.text = "Player";
    }

    public void ConnectSvr()
    {
        if(!string.IsNullOrEmpty(m_QQField.text) && !string.IsNullOrEmpty(m_NameField.text))
        {
        }
    }
}
