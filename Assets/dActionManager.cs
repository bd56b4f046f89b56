/*
 * Turns each frame's touches into per-finger dAction records and passes them to InputAction. Each
 * record is stored under its fingerId and overwritten with the touch's phase and position. The
 * record is then written into the parameter of every event before InputAction.Exec runs, so
 * handlers see one touch at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class dActionManager : MonoBehaviour
{
    private bool _isAction = false;

    [HideInInspector]
    public Delegate InputAction;
    private Dictionary<int, dAction> _action = new Dictionary<int, dAction>();

    // Update is called once per frame
    void Update()
    {
        int i = 0;
        int l = Input.touchCount;

        while (i < l)
        {
            TouchPhase phase = 0;
            Vector2 position;
            int fingerId;

            Touch t = Input.GetTouch(i++);

            phase = t.phase;
            position = t.position;
            fingerId = t.fingerId;

            dAction action = null;

            // Records are reused across frames and never removed, so a finger id that reappears
            // gets the same object.
            if (_action.ContainsKey(fingerId) == true)
            {
                action = _action[fingerId];
            }
            else
            {
                action = new dAction();
                _action[fingerId] = action;
            }

            action.fingerId = fingerId;
            action.phase = phase;
            action.position = position;

            foreach (DelegateMessage obj in InputAction.events)
            {
                obj.parameter.SetValue(action, typeof(dAction));
            }

            InputAction.Exec(this);
        }
    }
}

public class dAction : Object
{
    public int fingerId { get; set; }
    public TouchPhase phase { get; set; }
    public Vector2 position { get; set; }
}
