/*
 * Five contact modals valued 0 to 4. Each Modal member is followed by a shorter alias with the
 * same value, so the next member continues one above it.
 */
namespace Discovery.BusinessLogic.Enumerations
{
    public enum ContactModalEnum
    {
        ModalPremium,
        Prem = ModalPremium,
        ModalExpert,
        Expert = ModalExpert,
        ModalRevendeur,
        Rdv = ModalRevendeur,
        ModalCommercial,
        Conceilor = ModalCommercial,
        ModalRappel,
        CallBack = ModalRappel
    }
}
