/// <summary>
/// Enumerations shared by the managers, screens and riddles. Names read from XML must match the
/// data exactly.
/// </summary>
public enum EPopupAnchor
{
    ANCHOR_TOPLEFT, ANCHOR_TOPCENTER, ANCHOR_TOPRIGHT,
    ANCHOR_MIDDLELEFT, ANCHOR_MIDDLECENTER, ANCHOR_MIDDLERIGHT,
    ANCHOR_BOTTOMLEFT, ANCHOR_BOTTOMCENTER, ANCHOR_BOTTOMRIGHT
}

public enum EDifficultyType { NONE, INITIE, PROFANE }

public enum EPhaseType { NULL, DOC, DOC_OUT, DOC_ANSWER, MINIGAME, REWARD, OUT }

public enum EAnswerCondition { EQUAL, BEGIN, CONTAIN }

public enum ERiddleRewardType { RIDDLE_REWARD_TOP, RIDDLE_REWARD_BOTTOM, RIDDLE_REWARD_ALL }

public enum EMiniGameType { RIDDLE_MiniGame_1, RIDDLE_MiniGame_2 }

public enum ERiddleAnwserType { TEXT, NUMBER }

/// <summary>
/// Index of an ingredient in the gazette's ingredient table and in the save.
/// </summary>
public enum EIngredients
{
    ING_AGARIC, ING_BAUME_JUDEE, ING_CANELLE_FINE, ING_CASTOREUM, ING_CENDRE, ING_COSTUS,
    ING_IRIS_FLORENCE, ING_MIEL, ING_MIRRHE, ING_NARD, ING_OLIBAN, ING_OPIUM, ING_POIVRE_LONG,
    ING_ROSES_ROUGES, ING_SAFRAN, ING_SCHAEMANTHE, ING_SEMENCE_NAVEAU, ING_SUC_REGLISSE,
    ING_TROCHISQUES_VIPERES, ING_VIN
}
