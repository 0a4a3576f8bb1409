/*
 * Holds a static reference to the most recently awakened instance, plus two joystick references
 * and an editor flag.
 */
using UnityEngine;
using CnControls;

public class ControlManager : MonoBehaviour
{
    // Текущий активный контроллер
    public static ControlManager Instance;
    public bool isEditor;
    public CnControls.SimpleJoystick rightJoystick;
    public CnControls.SimpleJoystick leftJoystick;

    private void Awake()
    {
        Instance = this;
    }

    void Start () {

	}

}
