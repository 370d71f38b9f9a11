/*
 * Switches a closet item's on and off object groups, and forwards touches to the closet controller
 * together with this item's parts kind.
 */
using UnityEngine;


public class AvatarClosetContents : MonoBehaviour 
{
	[SerializeField]
	private GameObject [] onItems;

	[SerializeField]
	private GameObject [] offItems;

	[SerializeField]
	private AvatarClosetController.PartsKind kind;
	public AvatarClosetController.PartsKind Kind
	{
		get{ return kind;}
	}

	private bool onActive = false;

	// Use this for initialization
	void Start () 
	{
		SetActive (false);
	}

	public void OnTouch()
	{
		AvatarClosetController.Instance.OnTouchContents (kind);
	}

	/// <summary>
	/// Shows every onItems object and hides every offItems object when true, and does the reverse
	/// when false; Start calls it with false.
	/// </summary>
	public void SetActive(bool bActive = true)
	{
		onActive = bActive;

		for (int i = 0; i < onItems.Length; i++) 
		{
			onItems [i].SetActive (bActive);
		}

		for (int i = 0; i < offItems.Length; i++) 
		{
			offItems [i].SetActive (!bActive);
		}
	}
	
}
