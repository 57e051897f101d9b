/*
 * Highlights whichever of the All and Favourites buttons was clicked last by swapping their
 * ColorBlocks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PhotoToggleButtonController : MonoBehaviour 
{
	[SerializeField] private Button allButton;
	[SerializeField] private Button favButton;
	private ColorBlock inactiveColorBlock;

	[SerializeField] private ColorBlock activeColorBlock;

	private void Start()
	{
		SetOnClickListeners();
		// The favourites button's starting colours become the inactive look, captured before any
		// click can occur.
		inactiveColorBlock = favButton.colors;
	}

	public void SetColorStates(LearnToggleState toggleState)
	{
		// Any state other than All highlights the favourites button and dims All.
		if (toggleState == LearnToggleState.All)
		{
			allButton.colors = activeColorBlock;
			favButton.colors = inactiveColorBlock;
		}
		else
		{
			allButton.colors = inactiveColorBlock;
			favButton.colors = activeColorBlock;
		}
	}

	private ColorBlock SetColorBlock(Button button, Color color)
	{
		ColorBlock colorBlock = button.colors;
		colorBlock.normalColor = color;
		colorBlock.highlightedColor = color;
		colorBlock.pressedColor = color;

		return colorBlock;
	}

	private void SetOnClickListeners()
	{
		allButton.onClick.AddListener(() => 
		{
			SetColorStates(LearnToggleState.All);
		});

		favButton.onClick.AddListener(() => 
		{
			SetColorStates(LearnToggleState.Fav);
		});
	}
}
