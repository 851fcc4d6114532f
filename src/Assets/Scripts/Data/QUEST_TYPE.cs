// Quest category (quest table 'category') for PlayData.UpdateQuest.
public enum QUEST_TYPE
{
    /// <summary>
    /// Must equal the category number in the quest table.
    /// </summary>
    PLAY_WITHOUT_RESTART = 1
}
