/*
 * Runs the achievements screen. Start wires the two buttons, then finds and repositions the icon,
 * title and description widgets under each tab. Show marks each tab's icon by comparing progress
 * with goal, fills the stat labels from PlayerData, slides the button row in, sends achievements
 * to Game Center and hides the Game Center button. m_Animating is set while a slide runs, and the
 * back action is ignored until it ends.
 */
using UnityEngine;
using System.Collections;

public class MenuAchievements : IMenu
{
	public ButtonEventHandler BackButton = null;
	public ButtonEventHandler GameCenterButton = null;

	public UILabel BestScore = null;
	public UILabel MostCoins = null;
	public UILabel FarthestDistance = null;
	public UILabel TotalCoins = null;
	public UILabel TotalDistance = null;

	public UIPanel ScrollPanel = null;
	public GameObject ButtonParentObject = null;

	/// <summary>
	/// True while AnimatedShow or AnimatedHide is tweening ButtonParentObject; the back handler
	/// does nothing while it is set.
	/// </summary>
	private bool m_Animating = false;

	[System.Serializable]
	public class AchievementTab
	{
		public GameObject ParentObject = null;
		public UISprite Icon = null;
		public UILabel Title = null;
		public UILabel Desc = null;
	}

	public AchievementTab[] Achievements;

	private static Vector3 AchievementIconPos = new Vector3(-90,0,0);
	private static Vector3 AchievementTitlePos = new Vector3(-90,14.5f,0);
	private static Vector3 AchievementDescPos = new Vector3(-86,-15.5f,0);

	private void Start()
	{
		BackButton.onTouchUpInside += BackButtonOnClick;
		GameCenterButton.onTouchUpInside += GameCenterButtonOnClick;

		for(int i = 0; i < Achievements.Length; i++)
		{
			AchievementTab achievement = Achievements[i];

			if(achievement.ParentObject != null)
			{
					// Each tab's parent needs children named AchievementIcon, Title and Desc; the
					// found widgets are cached on the tab and snapped to the fixed offsets above.
					achievement.Icon = achievement.ParentObject.transform.FindChild("AchievementIcon").gameObject.GetComponent<UISprite>();
					achievement.Icon.transform.localPosition = AchievementIconPos;
				achievement.Title = achievement.ParentObject.transform.FindChild("Title").gameObject.GetComponent<UILabel>();
					achievement.Title.transform.localPosition = AchievementTitlePos;
				achievement.Desc = achievement.ParentObject.transform.FindChild("Desc").gameObject.GetComponent<UILabel>();
					achievement.Desc.transform.localPosition = AchievementDescPos;
			}
			else
			{
				Debug.LogError("Achievement [" + i.ToString() + "] parent object null!!!!");
			}
		}
	}


	public override void Show()
	{
		//Map achievement progress to tabs
		for(int i=0;i < Achievements.Length; i++)
		{
			// Data is read by the tab's index, so AchievementData.Achievements must hold at least
			// as many entries, in the same order.
			AchievementData.Achievement achievement = AchievementData.Achievements[i];

			if(achievement.Progress >= achievement.Goal)
			{
				Achievements[i].Icon.spriteName = "achievement-icon2";
			}
			else
			{
				Achievements[i].Icon.spriteName = "achievement-icon-disabled";
			}
		}

		BestScore.text = PlayerData.BestScore.ToString("N0");
		MostCoins.text = PlayerData.MostCoins.ToString("N0");
		FarthestDistance.text = PlayerData.FurthestDistance.ToString("N0") + "m";
		TotalCoins.text = PlayerData.TotalCoins.ToString("N0");
		TotalDistance.text = PlayerData.TotalDistance.ToString("N0") + "m";

		base.Show();
		StartCoroutine(AnimatedShow());

		AchievementData.SendAchievementsToGameCenter();

		NGUITools.SetActive(GameCenterButton.gameObject, false);
	}

	private IEnumerator AnimatedShow()
	{
		m_Animating = true;

		// The row starts 240 units below rest and eases up to 0 over TWEEN_POSITION_TIME.
		ButtonParentObject.transform.localPosition = new Vector3(0,-240,0);
		AVUtility.TweenPositionEaseInOut(ButtonParentObject, TWEEN_POSITION_TIME, new Vector3(0,0,0));

		yield return new WaitForSeconds(TWEEN_POSITION_TIME);

		m_Animating = false;
	}

	private IEnumerator AnimatedHide(System.Action finishAction)
	{
		m_Animating = true;

		AVUtility.TweenPositionEaseInOut(ButtonParentObject, TWEEN_POSITION_TIME, new Vector3(0,-240,0));

		yield return new WaitForSeconds(TWEEN_POSITION_TIME);

		// finishAction runs before the flag clears, so the menu pop happens while further back
		// presses are still blocked.
		finishAction();

		m_Animating = false;
	}

	private void BackButtonOnClick(object sender, System.EventArgs e)
	{
		if(m_Animating == false)
		{
			AudioManager.PlayMenuBack();

			StartCoroutine(AnimatedHide(delegate(){
				NMenuManager.Manager.PopMenu();
			}));
		}
	}

	private void GameCenterButtonOnClick(object sender, System.EventArgs e)
	{
		if(m_Animating == false)
		{
		}
	}

	/// <summary>
	/// The null sender and args are never read by the handler.
	/// </summary>
	public override void OnBackButtonPressed()
	{
		BackButtonOnClick(null, null);
	}
}
