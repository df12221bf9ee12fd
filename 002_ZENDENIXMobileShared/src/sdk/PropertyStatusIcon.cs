namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum PropertyStatusIcon
    {
        BlueCircle = 1,
        BlueCircleNew = 2,
        BlueCircleOpen = 3,
        BlueCircleComingSoon = 4,
        RedCircle = 5,
        RedCircleNew = 6,
        RedCircleOpen = 7,
        RedCircleComingSoon = 8,
        YellowCircle = 9,
        YellowCircleNew = 10,
        YellowCircleOpen = 11,
        YellowCircleComingSoon = 12,
        BlueAndYellowCircle = 13,
        BlueAndYellowCircleNew = 14,
        BlueAndYellowCircleOpen = 15,
        BlackCircleWithBlueInnerCircle = 16,
        BlackCircleWithRedInnerCircle = 17,
        BlackCircleWithYellowInnerCircle = 18,
        BlackCircleWithBlueAndYellowInnerCircle = 19,
        BlueSquare = 20,
        RedSquare = 21,
        YellowSquare = 22,
        GraySquare = 23
    }
}
