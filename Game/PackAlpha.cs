/// <summary>
/// Pack alphas; ANY is -1, and the named alphas run from COSMO 0 to PECK 5.
/// </summary>
public enum PackAlpha
{
    ANY = -1,
    COSMO = 0,
    GILBERT,
    GRAHAM,
    GREELY,
    LIZA,
    PECK
}
