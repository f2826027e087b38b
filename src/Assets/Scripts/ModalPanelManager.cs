/*
 * Sets the modal panel's prompt text and retargets the OK button's UIButtonMessage to the
 * same-named function, so confirming triggers that action.
 */
using UnityEngine;

public class ModalPanelManager : MonoBehaviour
{
		public GameObject buttonOK;
		public UILabel label;
		
		void		RestartRace()
		{
		label.text = "Are you sure you want to restart the race?";
		buttonOK.GetComponent<UIButtonMessage>().functionName = "RestartRace";
		}
		
		void		QuitRace()
		{
		label.text = "Are you sure you want to quit the race?";
		buttonOK.GetComponent<UIButtonMessage>().functionName = "QuitRace";
		}
}
