namespace Common
{
	/// <summary>
	/// Tile type. Stage data, tutorial data and the PvP socket send it as an int, so the numbers
	/// are the codes CardController.SetCardType reads: 0-4 suits, 30-34 flowers, 35 collect-all,
	/// 210-269 timer codes. Raw codes with no name: 10-14 iced, 110-114 double iced, 26/27 eggs,
	/// 36 random flower.
	/// </summary>
	public enum CardType
	{
		Empty = -2,
		Blank = -1,

		Spade = 0,
		Crown = 1,
		Clover = 2,
		Diamond = 3,
		Heart = 4,
		purple = 5,

		// Obstacles in the order of their sprites, Img_ComponentA to Img_ComponentF.
		Brick = 20,
		BirdEgg = 21,
		FireCup = 22,
		JangSueng = 23,
		Lamp = 24,
		Bomb = 25,

		FLowerSpade = 30,
		FLowerCrown = 31,
		FLowerClover = 32,
		FLowerDiamond = 33,
		FLowerHeart = 34,
		FLowerAll = 35,

		// The flower goal sprite (Img_ComponentG) is shown for this range.
		WhiteGiftbox = FLowerSpade,
		OrangeGiftbox = FLowerHeart,

		WaterCup01 = 40,
		WaterCup05 = 44,
		Web01 = 50,
		Web05 = 54,

		// Item tiles; the tutorial sets them by code (71 for the one-card clear, 70 for the
		// three-line item).
		ThreeLine = 70,
		RandomClear = 71,

		// Double-iced codes, the lock tiles that keep their own code after SetCardType.
		YellowLock = 110,
		PurpleLock = 114,

		// _originalType markers of the timer bands.
		TimerSpade = 200,
		TimerCrown = 201,
		TimerClover = 202,
		TimerDiamond = 203,
		TimerHeart = 204,

		Timer01 = 210,
	}
}
