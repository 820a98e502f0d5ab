/*
 * Lets one player cycle through a row of character objects with two keys and lock one in with a
 * third, skipping the index a linked second selector currently holds. Awake applies DefaultIndex.
 * Update ignores input while the holder object is inactive or once this selector has confirmed.
 * Confirm writes the chosen character's type into the static slot matching PlayerIndex and then
 * raises OnTryConfirmed.
 */
using UnityEngine;
using UnityEngine.Events;

public class CharacterSelectionSphere : MonoBehaviour
{
	public int PlayerIndex;
	
	public Character[] Characters;
	public KeyCode LeftSwap;
	public KeyCode RightSwap;
	public KeyCode ConfirmButton;
	public int DefaultIndex;
	public CharacterSelectionSphere OtherSphere;
	public bool Confirmed { get; private set; }
	public int Selected { get; private set; }
	
	public GameObject CharactersHolder;
	public UnityEvent OnTryConfirmed;
	
	void Awake()
	{
		Selected = DefaultIndex;
		SelectCharacter(Selected);
	}

	void Update()
	{
		if (!CharactersHolder.activeSelf)
			return;
		if (Confirmed)
			return;
		if (Input.GetKeyDown(LeftSwap))
		{
			Selected--;
			if (Selected < 0)
				Selected = Characters.Length - 1;
			// The collision skip is one extra step, with the wrap re-checked after it. With three
			// characters, this selector at 0 and the other at 2, pressing left wraps to 2,
			// collides, and lands on 1.
			if (OtherSphere.Selected == Selected)
				Selected--;
			if (Selected < 0)
				Selected = Characters.Length - 1;
			SelectCharacter(Selected);
		}
		if (Input.GetKeyDown(RightSwap))
		{
			Selected++;
			if (Selected >= Characters.Length)
				Selected = 0;
			if (OtherSphere.Selected == Selected)
				Selected++;
			if (Selected >= Characters.Length)
				Selected = 0;
			SelectCharacter(Selected);
		}
		if (Input.GetKeyDown(ConfirmButton))
		{
			Confirm();
		}
	}

	public void Show()
	{
		CharactersHolder.SetActive(true);
	}

	public void Hide()
	{
		CharactersHolder.SetActive(false);
	}

	public void Confirm()
	{
		Confirmed = true;
		if (PlayerIndex == 0)
		{
			Character.Player1 = Characters[Selected].Type;
		}
		else
		{
			Character.Player2 = Characters[Selected].Type;
		}
		OnTryConfirmed?.Invoke();
	}

	/// <summary>
	/// Enables only the object at index and disables the rest, so an out-of-range index leaves all
	/// of them hidden; the holder's rotation is reset to identity as well.
	/// </summary>
	public void SelectCharacter(int index)
	{
		for (int i=0;i<Characters.Length;i++)
			Characters[i].gameObject.SetActive(i == index);
		CharactersHolder.transform.localRotation = Quaternion.identity;
	}
}
