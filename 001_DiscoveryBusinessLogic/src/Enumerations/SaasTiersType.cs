/*
 * Eleven tier codes valued 0 to 10 in the order declared.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum SaasTiersType
{
    SSE,
    PRI,
    PRE,
    RVD,
    CMI,
    CAD,
    CAU,
    XPRI,
    XSSE,
    XPRE,
    CLI
}
