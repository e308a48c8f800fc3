/*
 * Sets the system cursor's visibility from isOn on every Update, so it follows isOn while this
 * behaviour runs.
 */
using UnityEngine;

namespace CarControlUserInput
{
    public class MouseCursor : MonoBehaviour
    {
        public static MouseCursor Instance;
        public bool isOn = true;

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            Cursor.visible = isOn;
        }
    }
}
