/*
 * Maps the enums used for Tapjoy event tracking to the exact strings sent with each event.
 * NDTapjoyManager.SendEvent converts a category, an event name, up to two parameters and a value
 * through these static lookups, then passes the results to Tapjoy.TrackEvent. Each lookup is an
 * if-else chain that compares one enum value at a time, so a new enum member also needs a branch
 * here. Without one, it falls through to the default: an empty string for category and event name,
 * null for parameter, and null for value.
 */
using UnityEngine;

public class NDTapjoy {
	// 카테고리
	public enum Category
    {
		/// <summary>
		/// Every member has a branch in GetCategory, and the text sent can differ from the member
		/// name: Practice1 becomes "Practice 1" and FriendPoint becomes "Friend Point".
		/// </summary>
		Quest, Items, Tutorial, Story, Practice1, Gem, FriendPoint, Coin, Purchase, Practice2, Social
	};

	/// <summary>
    /// 이벤트 이름.
	/// </summary>
	public enum EventName
    {
		/// <summary>
		/// Every member has a branch in GetEventName. P1–P4 and T1–T9 are sent with descriptive
		/// text, such as "P4 (Purchase Successful)" or "Step 3".
		/// </summary>
		DailyMission, Quest, Items, 
		P1, P2, P3, P4, // 상점관련
		T_Nick, T1, T2, T3, T4, T5, T6, T7, T8, T9, // 튜토리얼 스텝 제목
        Earned,
        Used,
        GameStart,      // 게임시작
        NickName,       // 닉네임입력
        Chat,           // 채팅
        SNS,            // SNS
	};
    
	/// <summary>
    /// 파라미터.
	/// </summary>
	public enum Parameter {
        /// <summary>
        /// NONE is explicitly 0 and the other members count up from it, so PART_NONE is 1.
        /// GetParameter has no branch for NONE and returns null for it, which is how the optional
        /// parameters in SendEvent end up empty.
        /// </summary>
        NONE = 0,
        PART_NONE,
        ALL, TOP, BOTTOM, HEAD, GLOVE, SHOES,
        Concert, Rehearsal, DanceLesson, SingLesson, Act_1, Act_2, Purchase,
        StoryClear, StorySClear, EpClear,
        PracticeClear, PracticeSClear,
        Quest, DailyMission, Event,
        SongPlayOnce, BuyPackage, AddDeck,
        ExtraDailyBonus, // 데일리 보너스.
        /** 가챠 **/
        NormalGacha1, NormalGacha10, EventGacha1, EventGacha10,
        /** 친구초대(귀환시스템) **/
        BringFriend5, BringFriend10,
        /** 선물 보내기 **/
        Send,
        /** 뉴스 피드 **/
        Share, Line, Twitter, Facebook, Email
	};
    
    /// <summary>
    /// 밸류.
    /// </summary>
    public enum Value
    {
        /// <summary>
        /// NONE maps to an empty string in GetValue, unlike Parameter.NONE, which maps to null.
        /// </summary>
        NONE = 0,
        Enchant,
		Evolve
    };

	public static string GetCategory( Category category ) {
		// Starts empty. An integer cast to Category outside the declared members keeps it empty,
		// and SendEvent then drops the event.
		string strResult = string.Empty;
		if (category == Category.Gem)
			strResult = "Gem";
		else if (category == Category.FriendPoint)
			strResult = "Friend Point";
		else if (category == Category.Coin)
			strResult = "Coin";
		else if (category == Category.Purchase)
			strResult = "Purchase";
		else if (category == Category.Quest)
			strResult = "Quest";
		else if (category == Category.Items)
			strResult = "Items";
		else if (category == Category.Tutorial)
			strResult = "Tutorial";
		else if (category == Category.Story)
			strResult = "Story";
		else if (category == Category.Practice1)
			strResult = "Practice 1";
		else if (category == Category.Practice2)
			strResult = "Practice 2";
		else if (category == Category.Social)
			strResult = "Social";

		return strResult;
	}

	/// <summary>
	/// TJC - 이벤트 이름.
	/// </summary>
	/// <returns>The event.</returns>
	/// <param name="eventName">Event name.</param>
	public static string GetEventName(EventName eventName) {
		// Stays empty only for a value outside the declared members; SendEvent checks for that and
		// drops the event.
		string strResult = string.Empty;
		if (eventName == EventName.Used)
			strResult = "Used";

		else if (eventName == EventName.Earned)
			strResult = "Earned";

		else if (eventName == EventName.P1)
			strResult = "P1 (Enter Shop)";
		else if (eventName == EventName.P2)
			strResult = "P2 (Enter Gem Shop)";
		else if (eventName == EventName.P3)
			strResult = "P3 (Click Purchase)";
		else if (eventName == EventName.P4)
			strResult = "P4 (Purchase Successful)";

		else if (eventName == EventName.DailyMission)
			strResult = "Daily Mission";
		else if (eventName == EventName.Quest)
			strResult = "Quest";
		else if (eventName == EventName.Items)
			strResult = "Items";

		else if (eventName == EventName.GameStart)
			strResult = "Game Start";
        else if (eventName == EventName.NickName)
            strResult = "Nickname Input";
        else if (eventName == EventName.Chat)
            strResult = "Chat";
        else if (eventName == EventName.SNS)
            strResult = "SNS";

		else if (eventName == EventName.T_Nick)
			strResult = "Nickname";
		else if (eventName == EventName.T1)
			strResult = "Step 1";
		else if (eventName == EventName.T2)
			strResult = "Step 2";
		else if (eventName == EventName.T3)
			strResult = "Step 3";
		else if (eventName == EventName.T4)
			strResult = "Step 4";
		else if (eventName == EventName.T5)
			strResult = "Step 5";
		else if (eventName == EventName.T6)
			strResult = "Step 6";
		else if (eventName == EventName.T7)
			strResult = "Step 7";
		else if (eventName == EventName.T8)
			strResult = "Step 8";
		else if (eventName == EventName.T9)
			strResult = "Step 9";

		return strResult;
	}
    
	/// <summary>
	/// TJC - 파라미터.
	/// </summary>
	/// <returns>The parameter.</returns>
	/// <param name="parameter">Parameter.</param>
	public static string GetParameter(Parameter parameter) {
		// Every value without a branch below, NONE included, reaches the final else and returns
		// null instead of this empty starting value.
		string strResult = string.Empty;
		if (parameter == Parameter.PART_NONE)
			strResult = "PART_NONE";
		else if (parameter == Parameter.ALL)
			strResult = "ALL";
		else if (parameter == Parameter.TOP)
			strResult = "TOP";
		else if (parameter == Parameter.BOTTOM)
			strResult = "BOTTOM";
		else if (parameter == Parameter.HEAD)
			strResult = "HEAD";
		else if (parameter == Parameter.GLOVE)
			strResult = "GLOVE";
		else if (parameter == Parameter.SHOES)
			strResult = "SHOES";
		else if (parameter == Parameter.Concert)
			strResult = "Concert";
		else if (parameter == Parameter.Rehearsal)
			strResult = "Rehearsal";
		else if (parameter == Parameter.DanceLesson)
			strResult = "Dance Lesson";
		else if (parameter == Parameter.SingLesson)
			strResult = "Sing Lesson";
		else if (parameter == Parameter.Act_1)
			strResult = "Act 1";
		else if (parameter == Parameter.Act_2)
			strResult = "Act 2";
        else if (parameter == Parameter.StoryClear)
            strResult = "Story Clear";
        else if (parameter == Parameter.StorySClear)
            strResult = "Story S Clear";
        else if (parameter == Parameter.EpClear)
            strResult = "EP Clear";
        else if (parameter == Parameter.PracticeClear)
            strResult = "Practice Clear";
        else if (parameter == Parameter.PracticeSClear)
            strResult = "Practice S Clear";
		else if (parameter == Parameter.Quest)
			strResult = "Quest";
		else if (parameter == Parameter.DailyMission)
			strResult = "Daily Mission";
		else if (parameter == Parameter.Event)
			strResult = "Event";
		else if (parameter == Parameter.SongPlayOnce)
			strResult = "Song Play Once";
		else if (parameter == Parameter.BuyPackage)
			strResult = "Buy Package";
		else if (parameter == Parameter.AddDeck)
			strResult = "Add Deck";
		else if (parameter == Parameter.ExtraDailyBonus)
			strResult = "Extra Daily Bonus";
		else if (parameter == Parameter.NormalGacha1)
			strResult = "Normal Gacha 1";
		else if (parameter == Parameter.NormalGacha10)
			strResult = "Normal Gacha 10";
		else if (parameter == Parameter.EventGacha1)
			strResult = "Event Gacha 1";
		else if (parameter == Parameter.EventGacha10)
			strResult = "Event Gacha 10";
		else if (parameter == Parameter.BringFriend10)
			strResult = "Bring Friend (+10)";
		else if (parameter == Parameter.BringFriend5)
			strResult = "Bring Friend (+5)";
		else if (parameter == Parameter.Send)
			strResult = "Send";
		else if (parameter == Parameter.Share)
			strResult = "Share";
		else if (parameter == Parameter.Line)
			strResult = "Line";
		else if (parameter == Parameter.Twitter)
			strResult = "Twitter";
		else if (parameter == Parameter.Facebook)
			strResult = "Facebook";
		else if (parameter == Parameter.Email)
			strResult = "Email";
		else
			strResult = null;

		return strResult;
	}

    /// <summary>
    /// TJC - 밸류.
    /// </summary>
    public static string GetValue(Value value)
    {
        // Three outcomes: NONE gives an empty string, Enchant and Evolve give their names, and any
        // other value gives null.
        string strResult = string.Empty;
		if (value == Value.NONE)
            strResult = string.Empty;
		else if (value == Value.Enchant)
            strResult = "Enchant";
		else if (value == Value.Evolve)
			strResult = "Evolve";
		else
            strResult = null;

        return strResult;
    }
}
