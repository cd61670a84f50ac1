namespace Discovery.BusinessLogic.Enumerations
{
    /// <summary>
    /// Identifies which contact modal to show. The values are implicit, starting at 0.
    /// </summary>
    public enum ContactModalEnum
    {
        ModalPremium,
        ModalExpert,
        ModalRevendeur,
        ModalCommercial,
        ModalRappel,
        Prem = ModalPremium, Expert = ModalExpert, Rdv = ModalRevendeur, Conceilor = ModalCommercial, CallBack = ModalRappel
    }
}
