/*
 * Declares the quality levels and tonemapping modes, numbered from zero, that the AmplifyColor
 * code selects between.
 */
namespace AmplifyColor
{
    public enum Quality
    {
        Mobile = 0,
        Standard = 1,
    }

    public enum Tonemapping
    {
        Disabled = 0,
        Photographic = 1,
        FilmicHable = 2,
        FilmicACES = 3,
    }
}
