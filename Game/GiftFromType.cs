/*
 * Serializable gift sources with explicit numbers from User 1 to Achievement 23; 15 and 17 are
 * unassigned, so casting either yields no named member.
 */
using System;

[Serializable]
public enum GiftFromType
{
	User 					= 1,
	Bundle 					= 2,
	Moderator 				= 3,
	Minigame 				= 4,
	Jag 					= 5,
	GiftCard 				= 6,
	DailySpin 				= 7,
	IAP 					= 8,
	Redemption 				= 9,
	MemberDailyGIft 		= 10,
	DailyGift 				= 11,
	TreasureHunt 			= 12,
	Reward 					= 13,
	InitSapphires 			= 14,
	MemberWeeklyGift		= 16,
	MemberActivationGift	= 18,
	SummerCarnival			= 19,

	PackAlphaReward			= 20,
	PackRandomLoot			= 21,
	LevelUp					= 22,
	Achievement				= 23
}
