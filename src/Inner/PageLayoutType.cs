namespace PririRo.Inner
{
    // 导图布局
    internal enum PageLayoutType
    {
        VertiLayout,
        HoriLayout,
        Classical,
    }
}
