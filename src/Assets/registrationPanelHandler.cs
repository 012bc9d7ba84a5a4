/*
 * Holds Inspector-assigned references to the registration panel's two buttons, email and password
 * fields and three dropdowns.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class registrationPanelHandler : MonoBehaviour
{
	public Button backBtn;

	public Button registerBtn;

	public InputField registerEmail;

	public InputField registerPassword;

	public Dropdown registerGender;

	public Dropdown registerVillage;

	public Dropdown registerClan;
}
