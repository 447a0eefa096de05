/// <summary>
/// Card image sizes, as CardData.getImageAccordingtoSizeType numbers them.
/// </summary>
public enum NetworkImageSizeType
{
	SIZE_TYPE_S = 0,
	SIZE_TYPE_M = 1,
	SIZE_TYPE_L = 2,
	SIZE_TYPE_M_IMAGE2 = 3,
}
