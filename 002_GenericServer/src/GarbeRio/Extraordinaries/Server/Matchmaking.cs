/*
 * Enumerations and a player-statistics struct used as field types in the game messages.
 * XmlSerializer writes enum values by member name, so renaming a member changes the wire text, and
 * each enum's first member is the value an unset field holds.
 */
using System;
using GenericServer;

namespace GarbeRio.Extraordinaries.Server
{
	public enum WinnerInfo
	{
		Unknown,
		Self,
		Opponent
	};

	public enum PLATFORM
	{
		UNDEFINED,
		WEB,            // Web Platform
		ANDROID,        // Android
        IOS,            // iOS
    };

	public enum StoreError
	{
		OK,
		COULD_NOT_REACH_APPSTORE,
		PURCHASE_EXISTS,
		RECEIPT_INVALID,
		TRANSACTION_FAILED,
	};

	public enum GiftType
	{
		None,
		SingleplayerReward,
		Gift
	};


	[Serializable]
		public struct UserInformation
	{
		public string username;
		public double rating;
		public double ratingsDeviation;
		public int wins;
		public int losses;
        public int influence;
		public int SPexperience;
        public int userId;
	};
}
