/// <summary>
/// Index into the server's content-block flags (UserInformationManager keeps 13 of them).
/// </summary>
public enum ContentsBlockIndexType
{
	MainScene,
	StageScene,
	BuyItem,
	MessageBox,
	InviteFriend,
	ChangeCharacter,
	HeartShop,
	CoinShop,
	GemShop,
	PVPBlock,
	GiftShop,
	GuestShop,
}
