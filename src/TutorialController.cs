/*
 * Pauses the game and walks the player through a fixed list of tutorial steps, each with a
 * message, an optional arrow pose and a popup position. Show builds the steps and displays the
 * current one. Each click closes the current step and shows the next; the click comes from any
 * mouse release while the clicker is enabled, or from a highlighted element's button. A step with
 * a referenced element moves it under this object until that button is pressed. After the last
 * step the completion flag is saved and play resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour 
{
	public Text message;
	public RectTransform arrow;

    public RectTransform whale_menu;
    public RectTransform upgrages;
    public RectTransform window;

	public Button clicker;
	public RectTransform popup;

	/// <summary>
	/// Each entry packs the arrow's anchored x and y and its z rotation. InitSteps reads indexes 1
	/// to 12 and 15, so at least 16 entries are needed; popup_positions needs 2.
	/// </summary>
	[Header("pos: x, pos: y, rt: z")]
	public Vector3[] arrow_values;
	public Vector2[] popup_positions;

	public GameObject[] icons;

	/// <summary>
	/// Message n belongs to step n in InitSteps.
	/// </summary>
	string[] messages = new string[]
	{
		"Welcome to the Orca Family, now you are officially a Orca. Enjoy!",
		"It’s easy to control your Orca. Use the left joystick to move it left/right or forward/backward.",
		"Use attack button to attack enemies. ",
		"Use jump button to jump",
		"Use speed button to run faster. This will speed up your Orca for a moment.",
		"You have health indicator, energy and hunger. Your Orca needs to eat, if your hunger indicator is getting low your health will start to decrease. ",
		"Health indicator is very important, if it’s getting low your Orca feels bad, and will die if indicator will get to zero. ",
		"Energy indicator is indicates how strong your Orca now. If it gets low your Orca will be weak and slow. Rest to refill it.",
		"That's your oxygen level. Swim up and breathe when it runs low",
		"For completing missions you will get gold. You can spend gold to upgrade your Orca.",
        "Hit the Orca icon to access main menu",
		"Here you can check all of your parameters and your current mission.",
		"You can also check your babies and companions here.",
		"To make companions you must reach 5th level. To make babies you must reach 10th level.",
		"In order to make companion or baby you need to find another Orca and hit appropriate button.",
		"Here you can also upgrade your Orca. Earn gold and spend it for upgrades wisely.",
		"Good luck!",
	};

	List<TutorialStep> steps;

	/// <summary>
	/// Steps with show_arrow false ignore arrow_value. Steps 0 and 11 set no popup_position, so the
	/// popup goes to (0,0).
	/// </summary>
	void InitSteps()
	{
		steps = new List<TutorialStep>();
		steps.Add(new TutorialStep{message = messages[0],show_arrow = false});
		steps.Add(new TutorialStep{show_stick = true, message = messages[1],arrow_value = arrow_values[1],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[2],arrow_value = arrow_values[2],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[3],arrow_value = arrow_values[3],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[4],arrow_value = arrow_values[4],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[5],arrow_value = arrow_values[5],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[6],arrow_value = arrow_values[6],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[7],arrow_value = arrow_values[7],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[8],arrow_value = arrow_values[8],popup_position = popup_positions[0]});
		steps.Add(new TutorialStep{message = messages[9],arrow_value = arrow_values[9],popup_position = popup_positions[1]});
        steps.Add(new TutorialStep{message = messages[10],arrow_value = arrow_values[10],refered_object = whale_menu,popup_position = popup_positions[1]});
		steps.Add(new TutorialStep{message = messages[11],arrow_value = arrow_values[11]});
		steps.Add(new TutorialStep{message = messages[12],arrow_value = arrow_values[12],popup_position = popup_positions[1]});
        steps.Add(new TutorialStep{message = messages[13],show_arrow = false,popup_position = popup_positions[1]});
        steps.Add(new TutorialStep{message = messages[14],show_arrow = false,popup_position = popup_positions[1]});
        steps.Add(new TutorialStep{message = messages[15],arrow_value = arrow_values[15],refered_object = upgrages,popup_position = popup_positions[1]});
        steps.Add(new TutorialStep{message = messages[16],show_arrow = false,popup_position = popup_positions[1],show_stick = true});
    }

	/// <summary>
	/// Layout of one step: arrow_value is split into an anchored xy position and a rotation about
	/// z.
	/// </summary>
	class TutorialStep
	{
		public string message = string.Empty;
		public Vector3 arrow_value = new Vector3();
		public bool show_arrow = true;
		public Vector2 ArrowPosition
		{
			get{return new Vector2(arrow_value.x,arrow_value.y);}
		}
		public Vector3 ArrowRotation
		{
			get{return new Vector3(0,0,arrow_value.z);}
		}

        public RectTransform refered_object;
        public GameObject icons_parent;

        public bool show_stick;

		public Vector2 popup_position;
	}

    /// <summary>
    /// Pauses the game and shows the joystick before laying out the step at the current index.
    /// </summary>
    public void Show()
	{
		InitSteps();
		gameObject.SetActive(true);

		MainConroller.Instance.Pause();
		MainConroller.Instance.MCR.ShowStick(true);

		ShowStep();
	}

	/// <summary>
	/// The current step is closed before the index advances, so a moved element returns to its old
	/// parent first.
	/// </summary>
	public void OnClick()
	{
		ClosePreviousStep();
		step++;
		if (step == steps.Count)
		{
			StaticData.TutorialCompleted = true;
			StaticData.Save();

            gameObject.SetActive(false);
            window.gameObject.SetActive(false);

			MainConroller.Instance.Play(true);
			
			return;
		}
		ShowStep();
	}

	void Update()
	{
		// Steps with a referenced element disable clicker, so during them only that element's
		// button advances.
		if (Input.GetMouseButtonUp(0) && clicker.enabled)
		{
			OnClick();
		}
	}

	/// <summary>
	/// Index into steps; it only ever increases.
	/// </summary>
	int step = 0;
	void ShowStep()
	{
		var current = steps[step];
		message.text = current.message;
		popup.anchoredPosition = current.popup_position;
		arrow.gameObject.SetActive(current.show_arrow);
		if (current.show_arrow)
		{
			arrow.anchoredPosition = current.ArrowPosition;
			arrow.eulerAngles = current.ArrowRotation;
		}

        MainConroller.Instance.MCR.ShowStick(current.show_stick);

		if (current.icons_parent != null)
		{
            current.icons_parent.SetActive(true);
		}
		
		// Moves the element under this object and remembers its old parent and sibling index for
		// ClosePreviousStep. The element needs a Button, whose click then advances the tutorial.
		if (current.refered_object != null)
		{
			previous_parent = current.refered_object.parent;
			previous_sibling_index = current.refered_object.GetSiblingIndex();
            current.refered_object.SetParent(transform);

            var button = current.refered_object.GetComponent<Button>();
            button.onClick.AddListener(OnClick);

			clicker.enabled = false;
		}
	}

	/// <summary>
	/// One saved parent is enough because each step is closed before the next one is shown.
	/// </summary>
	Transform previous_parent;
	int previous_sibling_index;

	/// <summary>
	/// Undoes ShowStep for the step at the current index. It restores the parent and sibling order,
	/// removes the listener so the button stops advancing the tutorial, and re-enables the clicker.
	/// </summary>
	void ClosePreviousStep()
	{
		var current = steps[step];
		if (current.icons_parent != null)
		{
            current.icons_parent.SetActive(false);
        }
        if (current.refered_object != null)
        {
            current.refered_object.SetParent(previous_parent);
            current.refered_object.SetSiblingIndex(previous_sibling_index);
            var button = current.refered_object.GetComponent<Button>();
            button.onClick.RemoveListener(OnClick);
            clicker.enabled = true;
        }
   }

}
