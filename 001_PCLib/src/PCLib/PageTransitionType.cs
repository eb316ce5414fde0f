/*
 * Page transition styles a project can store; a new project uses Fade.
 */
namespace PCLib
{
    public enum PageTransitionType
    {
        Fade,
        Slide,
        SlideAndFade,
        Grow,
        GrowAndFade,
        Flip,
        FlipAndFade,
        Spin,
        SpinAndFade
    }


}
