/*
 * Exposes the touch-screen keyboard that InputField keeps protected.
 */
using UnityEngine;

using UnityEngine.UI;
using Extensions;

public class dInputField : InputField
{
	public TouchScreenKeyboard Keyboard { get { return m_Keyboard; } }
}
