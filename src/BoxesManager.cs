/*
 * Keeps the player's box state parsed from a server JSON node: match boxes in a list plus free,
 * goal and video box data, each pushed to the matching controller found in the scene. BuildBoxes
 * parses all four, pushes them to the controllers and restarts a once-a-second coroutine that sets
 * every timer from the clock. UpdateBoxes collects the controllers; until it runs, only data is
 * stored and timers reach no match box. The query methods (status checks, GetBoxById,
 * GetTimeoutPrice, GetBoxTimer) serve the popup, and the goal and video event handlers update
 * counts and refresh their controllers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class BoxesManager : MonoBehaviour 
{
	/// <summary>
	/// Replaced as a whole on each BuildMatchBoxes call; controllers find their entry by id.
	/// </summary>
	private List<BoxData> boxDataList = new List<BoxData>();
	private List<BoxController> boxControllers = new List<BoxController>();

	private FreeBoxController freeController;
	private	FreeBoxData freeData;

	private GoalBoxController goalController;
	private GoalBoxData goalData;

	private VideoBoxController videoController;
	private VideoBoxData videoData;

	/// <summary>
	/// Reference to the running timer coroutine, kept so a rebuild can stop it before starting
	/// another and only one ticks at a time.
	/// </summary>
	private IEnumerator routine;

	void OnEnable()
    {
        EventManager.GoalBoxUpdated += OnGoalBoxUpdated;
		EventManager.VideoSeen += OnVideoSeen;
        
	}

	void OnDisable()
    {
        EventManager.GoalBoxUpdated -= OnGoalBoxUpdated;
		EventManager.VideoSeen -= OnVideoSeen;
    }

	private void OnGoalBoxUpdated(int amount)
	{
		// Relies on BuildBoxes having created goalData and on UpdateBoxes having found
		// goalController.
		goalData.AddGoals(amount);
		goalController.SetData(goalData);
	}
	private void OnVideoSeen()
	{
		// The local video count changes only after video data has been built, but the server call
		// below is made every time.
		if (videoData != null)
		{
			videoData.AddVideo(1);
			UpdateVideoBoxController();
		}
		BoxServices services = FindObjectOfType<BoxServices>();
		services.VideoSeen();
	}
	public void OpenBox(BoxData box)
	{
		BoxServices services = FindObjectOfType<BoxServices>();
		services.OpenBox(box.id, box.type);
	}

	public void BuyOpenBox(BoxData box)
	{
		BoxServices services = FindObjectOfType<BoxServices>();
		services.BuyBoxTimeout(box.id);
	}

	public bool IsAnyBoxInProgress()
	{
		foreach (BoxData box in boxDataList)
		{
			if (box != null && box.status == BoxStatus.WaitingTimeout)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsAnyBoxAvailableToStartUnlock()
	{
		foreach (BoxData box in boxDataList)
		{
			if (box != null && box.status == BoxStatus.Idle)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsAnySlotEmpty()
	{
		foreach (BoxData box in boxDataList)
		{
			if (box != null && box.status == BoxStatus.Empty)
			{
				return true;
			}
		}

		return false;
	}

	public int GetTimeoutPrice(BoxData item)
	{
		int left = 0;
		// For an unlocking box, timeLeftWhenCreated is used as a point on the realtimeSinceStartup
		// clock, so the difference is the seconds still left; other boxes use their full timeLeft.
		if (item.status == BoxStatus.WaitingTimeout)
		{
			left = item.timeLeftWhenCreated - (int)Time.realtimeSinceStartup;
		}
		else
		{
			left = item.timeLeft;
		}

		int preco = 0;

		// Rounds up, e.g. 125 s left at 60 seconds per coin gives ceil(2.08) = 3; zero or negative
		// time gives 0, raised to 1 below, so a price is never below 1.
		preco = Mathf.CeilToInt((float)left / (float)Config.secondsPerCoinBoxTimeout);

		if (preco <= 0)
		{
			preco = 1;
		}

		return preco;
	}

	public void UpdateBoxes()
	{
		freeController = FindObjectOfType<FreeBoxController>();
		goalController = FindObjectOfType<GoalBoxController>();
		videoController = FindObjectOfType<VideoBoxController>();
		BoxController[] controllers = FindObjectsOfType<BoxController>();

		// The list, and the push to controllers, change only when at least one BoxController
		// exists; otherwise the earlier list is kept.
		if (controllers.Length > 0)
		{
			boxControllers = new List<BoxController>();

			foreach(var control in controllers)
			{
				boxControllers.Add(control);
			}

			UpdateBoxControllers();
		}	
	}

	public string GetBoxTimer(BoxData bd)
	{
		foreach(var control in boxControllers)
		{
			if (control.data != null && control.data.id == bd.id)
			{
				// An unlocking box returns the label the timer coroutine keeps updating; any other
				// box asks the controller to format its timer.
				if (bd.status == BoxStatus.WaitingTimeout)
				{
					return control.timeLeft.text;
				}
				else
				{
					return control.GetFormatedTimer();
				}
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Loops until stopped by BuildBoxes or by the object being disabled.
	/// </summary>
	IEnumerator UpdateTimeoutsRoutine() 
	{
		while(true)
		{
			yield return new WaitForSeconds(1.0f);
			SubstractOneSecondToBoxes();			
		}
	}

	/// <summary>
	/// Recomputes each timer from the clock rather than subtracting a second, so late or skipped
	/// ticks do not add up; free and goal controllers are expected to have data, only video data is
	/// checked for null.
	/// </summary>
	private void SubstractOneSecondToBoxes()
	{
		foreach(var control in boxControllers)
		{
			if (control != null && control.data != null)
			{
				control.SetTimer(control.data.timeLeftWhenCreated - (int)Time.realtimeSinceStartup);
			}
		}

		if (freeController != null)
		{
			freeController.SetTimer(freeController.data.timeLeftWhenCreated - (int)Time.realtimeSinceStartup);
		}

		if (goalController != null)
		{
			goalController.SetTimer(goalController.data.timeLeftWhenCreated - (int)Time.realtimeSinceStartup);
		}

		if (videoController != null && videoController.data != null)
		{
			videoController.SetTimer(videoController.data.timeLeftWhenCreated - (int)Time.realtimeSinceStartup);
		}
	}
	public void UpdateAllBoxes()
	{
		foreach (var cont in boxControllers)
		{
			cont.UpdateInterfaceData();
		}
	}

	public void BuildBoxes(JSONNode node)
	{
		// A null node leaves all data and the running timer as they were.
		if (node == null) {
			return;
		}

		// Each builder stores its data and pushes it to its own controller, and
		// UpdateBoxControllers then pushes everything again.
		BuildFreeBoxData(node["free_box_info"]);
		BuildGoalBoxData(node["goal_box_info"]);
		BuildMatchBoxes(node);
		BuildVideoBoxData(node["video_box_info"]);

		UpdateBoxControllers();

		// Either way a fresh coroutine starts; when one already runs, it is stopped first so
		// timers do not tick twice.
		if (routine == null)
		{
			routine = UpdateTimeoutsRoutine();
			StartCoroutine(routine);
		}
		else 
		{
			StopCoroutine(routine);
			routine = UpdateTimeoutsRoutine();
			StartCoroutine(routine);
		}
	}

	public void BuildMatchBoxes(JSONNode node)
	{
		// Boxes missing from the new node disappear, so GetBoxById returns null for them and their
		// controllers receive null.
		boxDataList = new List<BoxData>();

		BoxData bd = null;

		int id, timeLeft, arena, ran, status, min_rare, min_epic, min_legend, totalCards, division;
		string name = string.Empty;
		string possibleCashPrize = string.Empty;

		BoxStatus cs = BoxStatus.Empty;
		BoxType cr;
		JSONNode boxData;

		Dictionary<CardRarity, int> minBoxDict;

		PushNotificationsManager pnm = FindObjectOfType<PushNotificationsManager>();

		if (pnm != null)
		{
			pnm.ClearMatchBoxPush();
		}

		for (int i = 0; i < node["match_box"].Count; i++)
		{
			minBoxDict = new Dictionary<CardRarity, int>();
			boxData = node["match_box"][i];
			// TryParse sets 0 when a value is missing or not an integer, e.g. a box without
			// "min_epic" gets a minimum of 0.
			int.TryParse((string)boxData["id"], out id);
			int.TryParse((string)boxData["seconds"], out timeLeft);
			int.TryParse((string)boxData["arena"], out arena);
			int.TryParse((string)boxData["type"], out ran);
			int.TryParse((string)boxData["status"], out status);
			int.TryParse((string)boxData["min_rare"], out min_rare);
			int.TryParse((string)boxData["min_epic"], out min_epic);
			int.TryParse((string)boxData["min_legend"], out min_legend);
			int.TryParse((string)boxData["cards"], out totalCards);
			// Division is parsed from the same "arena" key as arena.
			int.TryParse((string)boxData["arena"], out division);

			// The casts accept any integer, even one outside the enum's named values.
			cs = (BoxStatus)status;
			cr = (BoxType)ran;
			
			if (boxData["name"] != null)
			{
				name = (string)boxData["name"];
			}

			if (boxData["cash"] != null)
			{
				possibleCashPrize = (string)boxData["cash"];
			}

			// Only these three rarities get minimums; Common is not stored.
			minBoxDict.Add(CardRarity.Rare, min_rare);
			minBoxDict.Add(CardRarity.Epic, min_epic);
			minBoxDict.Add(CardRarity.Legendary, min_legend);

			bd = new BoxData(id, cr, cs, name, timeLeft, totalCards, possibleCashPrize, minBoxDict, division);

			boxDataList.Add(bd);

			// Analytics are sent only for boxes that are already unlocking.
			if (status == (int)BoxStatus.WaitingTimeout) {
				AnalyticBoxesEventManager.BoxMatchBuiltEvent(timeLeft);	
			}
		}
	}

	public void BuildFreeBoxData(JSONNode node)
	{
		int amount;
		int timeLeft = 0;

		// Both fields fall back to 0 when missing or not an integer.
		int.TryParse((string)node["amount"], out amount);
		int.TryParse((string)node["timeLeft"], out timeLeft);

		freeData = new FreeBoxData(amount, timeLeft);
		UpdateFreeBoxController();

		AnalyticBoxesEventManager.BoxFreeBuiltEvent(timeLeft);
	}

	public void BuildGoalBoxData(JSONNode node)
	{
		int counter;
		int counter_max;
		int timeLeft = 0;

		int.TryParse((string)node["counter"], out counter);
		int.TryParse((string)node["counter_max"], out counter_max);
		int.TryParse((string)node["timeLeft"], out timeLeft);

		goalData = new GoalBoxData(counter, counter_max, timeLeft);
		UpdateGoalBoxController();

		AnalyticBoxesEventManager.BoxGoalBuiltEvent(timeLeft);
	}

	public void BuildVideoBoxData(JSONNode node)
	{
		int counter;
		int counter_max;
		int timeLeft = 0;

		int.TryParse((string)node["counter"], out counter);
		int.TryParse((string)node["counter_max"], out counter_max);
		int.TryParse((string)node["timeLeft"], out timeLeft);

		videoData = new VideoBoxData(counter, counter_max, timeLeft);
		UpdateVideoBoxController();
	}

	public BoxData GetBoxById(int id)
	{
		foreach(var box in boxDataList)
		{
			if (box.id == id)
			{
				return box;
			}
		}

		return null;
	}

	private void UpdateBoxControllers()
	{
		// Outside the "Home" scene nothing is pushed to any controller, including the free, goal
		// and video ones.
		if (SceneManagerHelper.ActiveSceneName != "Home")
			return;

		int count = 0;
		foreach (BoxController controller in boxControllers) 
		{
			// A controller whose id matches no box receives null data.
			controller.SetData(GetBoxById(controller.id));
			count++;
		}

		UpdateFreeBoxController();
		UpdateGoalBoxController();
		UpdateVideoBoxController();
	}

	private void UpdateFreeBoxController()
	{
		// Unity's bool conversion is false for a missing or destroyed controller, so unfound
		// controllers are skipped.
		if (freeController)
		{
			freeController.SetData(freeData);
		}
	}

	private void UpdateGoalBoxController()
	{
		if (goalController)
		{
			goalController.SetData(goalData);
		}
	}

	private void UpdateVideoBoxController()
	{
		if (videoController)
		{
			videoController.SetData(videoData);
		}
	}
}
