/*
 * Runs the NPC screen where the player donates eggs or monsters to an army list kept in
 * ProgressManager, shows that army as a paged grid and hands out rewards for strength goals. Open
 * builds the grid and totals the army strength. If the total grew since the last stored displayed
 * value, Update counts the shown number up before CheckReward unlocks the menu or grants the next
 * goal. Each donation goes through a sub-menu, a confirm popup, a thank-you dialogue and a reward
 * popup, then refreshes the pages and strength and starts a one-second count-up.
 */
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterArmyMenu : MonoBehaviour
{
    /// <summary>
    /// Grid spacing in local units: x between columns, y between rows.
    /// </summary>
    public Vector2 MonsterDistance = new Vector2(30, 32);

    public MenuList MenuList;
    public MenuListItem DonateEggButton;
    public MenuListItem DonateMonsterButton;
    public MenuListItem QuitButton;
    public GameObject MonsterArmyViewPrefab;
    /// <summary>
    /// Pooled grid views; UpdateMonsters only ever adds to this list and hides the surplus, so
    /// views are reused across pages.
    /// </summary>
    protected List<MonsterArmyView> Monsters;
    public int MonstersPerRow = 10;
    public int RowCount = 4;
    public tk2dTextMesh InfoText;
    public GameObject MonsterRoot;
    public tk2dTiledSprite InfoBackground;
    public UIOpeningAnim OpeningAnim;
    public List<RewardData> Rewards;
    protected Vector3 InfoOriginPos;
    protected int previousStrength = 0;
    protected int armyStrength = 0;
    /// <summary>
    /// Length of the current count-up in seconds. UpdateInfo divides by it, so it must stay
    /// non-zero.
    /// </summary>
    protected float increasingTotalTime = 1;
    protected NPC monsterArmyNPC;
    /// <summary>
    /// Holds the chosen egg between the confirm popup and the dialogue callback that consumes it;
    /// cleared afterwards.
    /// </summary>
    protected InventoryItem donatedEgg;
    protected Monster donatedMonster;
    /// <summary>
    /// Seconds left in the strength count-up. Update runs the animation while this is above zero.
    /// </summary>
    protected float increasingMonsterStrengthTime;

    public MenuList DonateEggMenu;
    public tk2dSlicedSprite DonateEggBackground;
    public tk2dTiledSprite DonateEggHeader;
    public MenuList DonateMonsterMenu;
    public tk2dSlicedSprite DonateMonsterBackground;
    public tk2dTiledSprite DonateMonsterHeader;
    protected List<InventoryItem> donateRewards = new List<InventoryItem>();
    protected int currentPage;
    protected int totalPages;
    public tk2dTextMesh PageText;

    public AudioClip SFXAddStrength;
    public AudioClip SFXGoalReached;

    protected bool isOpen;

    void Awake()
    {
        MenuList.OnItemSelected = OnMenuItemSelected;
        MenuList.OnSelectionCancelled = OnSelectionCancelled;

        DonateEggMenu.OnItemSelected = OnDonateEggSelected;
        DonateEggMenu.OnSelectionCancelled = OnDonateEggCancelled;

        DonateMonsterMenu.OnItemSelected = OnDonateMonsterSelected;
        DonateMonsterMenu.OnSelectionCancelled = OnDonateMonsterCancelled;

        // Resting position of the info panel; Open and Close slide it between here and one
        // panel-width to the right.
        InfoOriginPos = InfoBackground.transform.localPosition;

        Monsters = new List<MonsterArmyView>();
    }

    void Start()
    {
        MenuList.AddMenuItem(DonateEggButton);
        MenuList.AddMenuItem(DonateMonsterButton);
        MenuList.AddMenuItem(QuitButton);

        // Stays inactive until Open turns it on.
        gameObject.SetActive(false);
    }

    public void Open(NPC npc)
    {
        gameObject.SetActive(true);

        monsterArmyNPC = npc;

        MenuList.Open();

        currentPage = 0;
        UpdatePages();
        UpdateMonsters();

        // Slides the info panel in from the right by its own width over 0.2 seconds.
        PositionTween.StartTween(InfoBackground.gameObject, InfoOriginPos + Vector3.right * InfoBackground.dimensions.x, InfoOriginPos, 0.2f, PositionTween.Type.Decelerated);

        OpeningAnim.Open();

        CalculateMonsterStrength();

        DonateEggMenu.gameObject.SetActive(false);
        DonateMonsterMenu.gameObject.SetActive(false);

        UIController.Instance.Minimap.Hide();
        isOpen = true;

        GameStateManager.Instance.StartCinematic(this);

        // A grown strength plays a 3-second count-up with the menu locked. Update stores the new
        // displayed value when the count-up ends and then calls CheckReward, so goals are only
        // judged once the number has finished rising.
        if (armyStrength > ProgressManager.Instance.DisplayedMonsterArmyStrength)
        {
            increasingMonsterStrengthTime = 3;
            increasingTotalTime = 3;
            MenuList.SetLocked(true);
        }
        else
        {
            CheckReward();
        }
    }

    /// <summary>
    /// Refreshes the info text and the button states, then either starts the next goal's reward
    /// dialogue or unlocks the menu. It is also the callback after a reward popup, so several
    /// reached goals are granted one after another.
    /// </summary>
    private void CheckReward()
    {
        UpdateInfo();

        DonateEggButton.SetDisabled(PlayerController.Instance.Inventory.Eggs.Count == 0);
        // Monster donation is disabled unless the active party holds more than
        // ACTIVE_MONSTER_COUNT monsters.
        DonateMonsterButton.SetDisabled(PlayerController.Instance.Monsters.Active.Count <= Constants.ACTIVE_MONSTER_COUNT);

        // The bounds check comes first so Rewards is never indexed once every goal is claimed.
        if (ProgressManager.Instance.MonsterArmyRewardsClaimed < Rewards.Count &&
                armyStrength >= Rewards[ProgressManager.Instance.MonsterArmyRewardsClaimed].PointsRequired)
        {
            int strengthGoal = Rewards[ProgressManager.Instance.MonsterArmyRewardsClaimed].PointsRequired;

            MenuList.SetLocked(true);
            SFXController.Instance.PlaySFX(SFXGoalReached, 1f, 1f);
            DialogueView.Instance.Open(monsterArmyNPC, string.Format(Utils.LOCA("Thanks to your effort the total Monster Army strength reached the strength goal of {0}! Here are some special rewards:"), GameDefines.FormatTextAsInfo(strengthGoal.ToString())),
                    string.Empty, GrandReward);
        }
        else
        {
            MenuList.SetLocked(false);
        }
    }

    /// <summary>
    /// Gives every item of the current goal in its configured quantity, mirrors them into
    /// donateRewards for the popup, and advances the claimed counter so the next CheckReward looks
    /// at the following goal.
    /// </summary>
    private void GrandReward()
    {
        RewardData data = Rewards[ProgressManager.Instance.MonsterArmyRewardsClaimed];
        donateRewards.Clear();
        foreach (GameObject reward in data.Rewards)
        {
            BaseItem item = reward.GetComponent<BaseItem>();

            InventoryItem newInventoryItem = new InventoryItem();
            newInventoryItem.Item = item;
            newInventoryItem.Quantity = data.Quantity;
            donateRewards.Add(newInventoryItem);

            PlayerController.Instance.Inventory.AddItem(item, data.Quantity);
        }
        PopupController.Instance.ShowRewards(donateRewards, null, 0, CheckReward);

        ++ProgressManager.Instance.MonsterArmyRewardsClaimed;
    }

    private void UpdatePages()
    {
        // Integer division rounds toward zero in C#: with 40 per page, 0 entries give (−1)/40+1 =
        // 1 page, 40 give 1, and 41 give 2.
        totalPages = (ProgressManager.Instance.MonsterArmy.Count - 1) / (MonstersPerRow * RowCount) + 1;
        PageText.gameObject.SetActive(totalPages > 1);
    }

    /// <summary>
    /// Fills the pooled views with the current page's entries and centres each row. A short last
    /// row is centred on its own width.
    /// </summary>
    private void UpdateMonsters()
    {
        OpeningAnim.Clear();

        PageText.text = Utils.LOCA("Page") + " " + (currentPage + 1) + "/" + totalPages;

        // Entries left on this page, capped at one full page. For example, 45 entries on page 1
        // (0-based) with 40 per page give min(40, 5) = 5.
        int amount = Mathf.Min(MonstersPerRow * RowCount, ProgressManager.Instance.MonsterArmy.Count - currentPage * (MonstersPerRow * RowCount));

        for (int i = 0; i < amount; ++i)
        {
            MonsterArmyEntry entry = ProgressManager.Instance.MonsterArmy[i + currentPage * (MonstersPerRow * RowCount)];

            if (i >= Monsters.Count)
            {
                GameObject monsterArmyViewGO = GameObject.Instantiate(MonsterArmyViewPrefab);
                monsterArmyViewGO.transform.SetParent(MonsterRoot.transform, false);
                Monsters.Add(monsterArmyViewGO.GetComponent<MonsterArmyView>());
            }
            Monsters[i].ShowMonster(GameController.Instance.WorldData.GetReferenceable<Monster>(entry.MonsterId), entry.Level, (EShift) entry.Shift);

            int row = i / MonstersPerRow;
            int col = i % MonstersPerRow;
            int totalRow = (amount - 1) / MonstersPerRow + 1;
            // Only the last row can be short. With amount 23 and 10 per row, there are 3 rows and
            // the last has 23 % 10 = 3 columns. A full last row gives a remainder of 0, which the
            // next check turns back into 10.
            int totalCol = row == totalRow - 1 ? amount % MonstersPerRow : MonstersPerRow;
            if (totalCol == 0)
                totalCol = MonstersPerRow;
            OpeningAnim.Add(Monsters[i].gameObject, col);
            // Centres the grid on MonsterRoot. With 3 columns and spacing 30, columns land at −30,
            // 0 and 30. With 3 rows and spacing 32, row 0 sits at y = 32 and rows go downward.
            Vector3 localPosition = new Vector3((col - (totalCol - 1) / 2f) * MonsterDistance.x, ((totalRow - 1) / 2f - row) * MonsterDistance.y, -0.1f);

            Monsters[i].transform.localPosition = localPosition;
        }

        // Hides the pooled views not needed on this page.
        for (int i = amount; i < Monsters.Count; ++i)
        {
            Monsters[i].ShowMonster(null, 0, EShift.Normal);
        }
    }

    private void UpdateInfo()
    {
        // The lerp factor goes from 0 to 1 as the timer runs out. With a stored value of 100, a
        // real value of 400 and 1.5 of 3 seconds left, it shows 250. At timer 0 or below, it shows
        // armyStrength.
        int displayedStrength = Mathf.RoundToInt(Mathf.Lerp(ProgressManager.Instance.DisplayedMonsterArmyStrength, armyStrength,
                1 - Mathf.Clamp01(increasingMonsterStrengthTime / increasingTotalTime)));
        string text = Utils.LOCA("Army Strength:") + "\n    " + GameDefines.FormatTextAsInfo(displayedStrength.ToString()) + "\n\n" + Utils.LOCA("Next Reward:") + "\n    ";
        if (ProgressManager.Instance.MonsterArmyRewardsClaimed < Rewards.Count)
        {
            RewardData rewards = Rewards[ProgressManager.Instance.MonsterArmyRewardsClaimed];
            text += GameDefines.FormatTextAsInfo(rewards.PointsRequired.ToString());
            foreach (GameObject obj in rewards.Rewards)
            {
                text += "\n    - " + rewards.Quantity + "x " + obj.GetComponent<BaseItem>().GetName();
            }
        }
        else
        {
            // Shown once every goal has been claimed.
            text += "----";
        }
        InfoText.text = text;
    }

    /// <summary>
    /// Recomputes the total from scratch on every call.
    /// </summary>
    private void CalculateMonsterStrength()
    {
        armyStrength = 0;
        for (int i = 0; i < ProgressManager.Instance.MonsterArmy.Count; i++)
        {
            MonsterArmyEntry entry = ProgressManager.Instance.MonsterArmy[i];

            Monster monster = GameController.Instance.WorldData.GetReferenceable<Monster>(entry.MonsterId);

            // Level/10 is integer division. A level-25 entry with ArmyRating 1 gives
            // (5+25)*(2+2)*1 = 120, and a shifted one triples to 360.
            int strength = Mathf.RoundToInt((5 + entry.Level) * (2 + entry.Level / 10) * monster.ArmyRating);
            if (entry.Shift != (int)EShift.Normal)
                strength *= 3;
            armyStrength += strength;
        }
    }

    private void Close()
    {
        // Slides the info panel back out to the right over 0.1 seconds and releases the cinematic
        // state taken in Open.
        PositionTween.StartTween(InfoBackground.gameObject, InfoOriginPos, InfoOriginPos + Vector3.right * InfoBackground.dimensions.x, 0.1f, PositionTween.Type.Linear);
        MenuList.Close(true, false);
        OpeningAnim.Close(true);
        GameStateManager.Instance.EndCinematic(this);
        UIController.Instance.Minimap.Show();

        isOpen = false;
    }

    /// <summary>
    /// Any item other than the two donate buttons, including QuitButton, closes the screen.
    /// </summary>
    void OnMenuItemSelected(MenuListItem menuItem)
    {
        if (menuItem == DonateEggButton)
        {
            OpenDonateEggMenu();
        }
        else if (menuItem == DonateMonsterButton)
        {
            OpenDonateMonsterMenu();
        }
        else
            Close();
    }

    /// <summary>
    /// Locks the main menu while the sub-menu is open. It is unlocked again by
    /// OnDonateMonsterCancelled or, after a donation, by CheckReward at the end of the count-up.
    /// </summary>
    private void OpenDonateMonsterMenu()
    {
        MenuList.SetLocked(true);
        DonateMonsterMenu.Clear();

        foreach (Monster Monster in PlayerController.Instance.Monsters.Active)
        {
            // Familiars and monsters named "Koi" are left out of both the active and the inactive
            // lists.
            if (Monster.GetComponent<MonsterFamiliar>() == null && Monster.Name != "Koi")
                AddDonateMonsterMenuItem(Monster);
        }
        foreach (Monster Monster in PlayerController.Instance.Monsters.Inactive)
        {
            if (Monster.GetComponent<MonsterFamiliar>() == null && Monster.Name != "Koi")
                AddDonateMonsterMenuItem(Monster);
        }

        Utils.AdjustSizeToMenu(DonateMonsterMenu, DonateMonsterBackground, DonateMonsterHeader);
        DonateMonsterMenu.Open();
    }

    private void AddDonateMonsterMenuItem(Monster monster)
    {
        // The monster itself becomes the item's Displayable, which OnDonateMonsterSelected and
        // ConfirmDonateMonster cast back.
        MenuListItem item = DonateMonsterMenu.AddDisplayable(monster, -1, -1);
        item.IconGO.GetComponent<MonsterPortrait>().SetMonster(monster);
        item.IconGO.GetComponent<MonsterPortrait>().SetSelected(true);
        item.Text.text = monster.GetName();
        item.InfoText.text = "Lvl " + monster.Level;
        item.InfoText.gameObject.SetActive(true);
    }

    private void OpenDonateEggMenu()
    {
        MenuList.SetLocked(true);
        DonateEggMenu.Clear();

        // Lists each egg entry except those whose monster is named "Koi"; the item's Displayable
        // is the InventoryItem.
        foreach (InventoryItem egg in PlayerController.Instance.Inventory.Eggs)
        {
            if (egg.Egg.Monster.name != "Koi")
                DonateEggMenu.AddDisplayable(egg, -1, -1);
        }

        Utils.AdjustSizeToMenu(DonateEggMenu, DonateEggBackground, DonateEggHeader);
        DonateEggMenu.Open();
    }

    private void OnSelectionCancelled()
    {
        Close();
    }

    private void OnDonateEggSelected(MenuListItem menuItem)
    {
        // Locks the egg list until the popup is answered: DeclineDonateEgg unlocks it, and
        // ConfirmDonateEgg unlocks and closes it.
        DonateEggMenu.SetLocked(true);
        InventoryItem item = (InventoryItem)menuItem.Displayable;
        PopupController.Instance.ShowRequest(Utils.LOCA("Donate Egg"), string.Format(Utils.LOCA("Donate {0}?"), GameDefines.FormatTextAsInfo(item.Egg.GetName())),
                ConfirmDonateEgg, DeclineDonateEgg);
    }

    private void ConfirmDonateEgg()
    {
        // Reads the choice from CurrentSelected again instead of the popup's menu item, so the egg
        // list must not change selection while the popup is up.
        donatedEgg = (InventoryItem)DonateEggMenu.CurrentSelected.Displayable;
        DonateEggMenu.SetLocked(false);
        DonateEggMenu.Close(true, false);
        DialogueView.Instance.Open(monsterArmyNPC, Utils.LOCA("Thank you! We will hatch and train the monster.", ELoca.Dialogue),
                string.Empty, ConfirmDonateEggDialogue);
    }

    /// <summary>
    /// Turns the stored egg into an army entry, pays common drops and gold, then shows the reward
    /// popup whose callback refreshes the grid.
    /// </summary>
    private void ConfirmDonateEggDialogue()
    {
        PlayerController.Instance.Inventory.RemoveItem(donatedEgg.Item, 1, donatedEgg.Variation);

        MonsterArmyEntry entry = new MonsterArmyEntry();
        Monster monster = donatedEgg.Egg.Monster.GetComponent<Monster>();
        entry.MonsterId = monster.ID;
        // Shifted eggs start 20 levels higher. The stored level is capped at the highest hatchable
        // level, but the gold bonus below uses the uncapped value.
        int level = donatedEgg.Variation != (int) EShift.Normal ? monster.StartLevel + 20 : monster.StartLevel;
        entry.Level = Mathf.Min(PlayerController.Instance.Monsters.GetHighestHatchableLevel(), level);
        entry.Experience = 0;
        entry.Shift = donatedEgg.Variation;
        ProgressManager.Instance.MonsterArmy.Add(entry);

        donateRewards.Clear();
        foreach (GameObject obj in monster.RewardsCommon)
        {
            InventoryItem newInventoryItem = new InventoryItem();
            newInventoryItem.Item = obj.GetComponent<BaseItem>();
            newInventoryItem.Quantity = 1;
            donateRewards.Add(newInventoryItem);

            PlayerController.Instance.Inventory.AddItem(newInventoryItem.Item);
        }

        // Gold is half the egg price plus 50 per level above StartLevel, doubled when shifted. For
        // a price of 200, StartLevel 5 and a shifted egg: 100 + 20*50 = 1100, doubled to 2200.
        int reward = donatedEgg.Egg.Price / 2;
        int bonusPerLevel = Mathf.Max(0, level - monster.StartLevel);
        reward += bonusPerLevel * 50;
        if (donatedEgg.Variation != (int) EShift.Normal)
            reward *= 2;
        PlayerController.Instance.Gold += reward;

        PopupController.Instance.ShowRewards(donateRewards, null, reward, ConfirmDonateEggReward);

        donatedEgg = null;
    }

    /// <summary>
    /// Jumps to the last page, where the new entry was appended, then starts a one-second count-up.
    /// The main menu stays locked until that count-up ends in CheckReward.
    /// </summary>
    private void ConfirmDonateEggReward()
    {
        UpdatePages();
        currentPage = totalPages - 1;
        UpdateMonsters();

        CalculateMonsterStrength();
        increasingMonsterStrengthTime = 1;
        increasingTotalTime = 1;
    }

    private void DeclineDonateEgg()
    {
        DonateEggMenu.SetLocked(false);
    }

    private void OnDonateEggCancelled()
    {
        DonateEggMenu.Close(true, false);
        MenuList.SetLocked(false);
    }

    private void OnDonateMonsterSelected(MenuListItem menuItem)
    {
        DonateMonsterMenu.SetLocked(true);
        Monster item = (Monster)menuItem.Displayable;
        PopupController.Instance.ShowRequest(Utils.LOCA("Donate Monster"), string.Format(Utils.LOCA("Donate {0}?"), GameDefines.FormatTextAsInfo(item.GetName())),
                ConfirmDonateMonster, DeclineDonateMonster);
    }

    private void ConfirmDonateMonster()
    {
        donatedMonster = (Monster)DonateMonsterMenu.CurrentSelected.Displayable;
        DonateMonsterMenu.SetLocked(false);
        DonateMonsterMenu.Close(true, false);
        DialogueView.Instance.Open(monsterArmyNPC, Utils.LOCA("Thank you! This is a great addition to the Monster Army!"),
                string.Empty, ConfirmDonateMonsterDialogue);
    }

    /// <summary>
    /// Removes the monster from the player, returns each item in its equipment slots to the
    /// inventory, and copies its level, experience and shift into a new army entry.
    /// </summary>
    private void ConfirmDonateMonsterDialogue()
    {
        PlayerController.Instance.Monsters.Remove(donatedMonster);
        for (int i = 0; i < donatedMonster.Equipment.EquipmentCount; ++i)
        {
            Equipment equipment = donatedMonster.Equipment.GetEquipment((EquipmentManager.EquipmentSlot) i);
            if (equipment != null)
                PlayerController.Instance.Inventory.AddItem(equipment);
        }
        // If the follower was the donated monster, it switches to the first active monster. Index
        // 0 exists because donation is only enabled with more than ACTIVE_MONSTER_COUNT active
        // monsters.
        if (PlayerController.Instance.Follower.Monster == donatedMonster)
        {
            PlayerController.Instance.Follower.SwitchMonster(PlayerController.Instance.Monsters.Active[0]);
        }

        MonsterArmyEntry entry = new MonsterArmyEntry();
        entry.MonsterId = donatedMonster.ID;
        entry.Level = donatedMonster.Level;
        entry.Experience = donatedMonster.CurrentExp;
        entry.Shift = (int) donatedMonster.Shift;
        ProgressManager.Instance.MonsterArmy.Add(entry);

        donateRewards.Clear();
        foreach (GameObject obj in donatedMonster.RewardsCommon)
        {
            InventoryItem newInventoryItem = new InventoryItem();
            newInventoryItem.Item = obj.GetComponent<BaseItem>();
            newInventoryItem.Quantity = 1;
            donateRewards.Add(newInventoryItem);

            PlayerController.Instance.Inventory.AddItem(newInventoryItem.Item);
        }

        // Base gold is 100. When RewardsRare has exactly three entries and the last one has an Egg
        // component, the base becomes half that egg's price.
        int reward = 100;
        if (donatedMonster.RewardsRare.Count == 3)
        {
            Egg egg = donatedMonster.RewardsRare[donatedMonster.RewardsRare.Count - 1].GetComponent<Egg>();
            if (egg != null)
                reward = egg.Price / 2;
        }
        // Adds 50 per level above StartLevel and doubles for shifted monsters. Level 30 with
        // StartLevel 10 and base 100 gives 1100, or 2200 when shifted.
        int bonusPerLevel = Mathf.Max(0, donatedMonster.Level - donatedMonster.StartLevel);
        reward += bonusPerLevel * 50;
        if (donatedMonster.Shift != EShift.Normal)
            reward *= 2;
        PlayerController.Instance.Gold += reward;

        PopupController.Instance.ShowRewards(donateRewards, null, reward, ConfirmDonateMonsterReward);

        donatedMonster = null;
    }

    private void ConfirmDonateMonsterReward()
    {
        UpdatePages();
        currentPage = totalPages - 1;
        UpdateMonsters();

        CalculateMonsterStrength();
        increasingMonsterStrengthTime = 1;
        increasingTotalTime = 1;
    }

    private void DeclineDonateMonster()
    {
        DonateMonsterMenu.SetLocked(false);
    }

    private void OnDonateMonsterCancelled()
    {
        DonateMonsterMenu.Close(true, false);
        MenuList.SetLocked(false);
    }

    private void Update()
    {
        // The count-up plays the strength sound every frame while it runs; the continue input
        // skips straight to the end.
        if (increasingMonsterStrengthTime > 0)
        {
            increasingMonsterStrengthTime -= Time.deltaTime;
            SFXController.Instance.PlaySFX(SFXAddStrength, 1f, 1f);

            if (InputController.Instance.GetContinueDown())
                increasingMonsterStrengthTime = 0;

            UpdateInfo();

            // Stores the reached value so reopening the screen does not replay the count-up, then
            // judges goals and unlocks the menu.
            if (increasingMonsterStrengthTime <= 0)
            {
                ProgressManager.Instance.DisplayedMonsterArmyStrength = armyStrength;
                CheckReward();
            }
        }
        if (isOpen)
        {
            // Page flipping is clamped to the range 0..totalPages−1 and replays the opening
            // animation on the refilled views.
            if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
            {
                if (currentPage > 0)
                {
                    --currentPage;
                    UpdateMonsters();
                    OpeningAnim.Open();
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1f, 1f);
                }
            }
            else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
            {
                if (currentPage < totalPages - 1)
                {
                    ++currentPage;
                    UpdateMonsters();
                    OpeningAnim.Open();
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1f, 1f);
                }
            }
        }
    }
}
