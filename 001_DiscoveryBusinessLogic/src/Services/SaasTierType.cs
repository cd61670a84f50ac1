namespace Discovery.BusinessLogic.Services;

/// <summary>
/// SaaS category derived from whether the client appears in the DOSSIERS table, in
/// ACTIVATION_REQUESTS, or in both.
/// </summary>
public enum SaasTierType
{
    /// <summary>
    /// SaaS account of a reseller.
    /// </summary>
    RvdSaas,

    /// <summary>
    /// Mixte : PCF du client est présent dans la table DOSSIERS et qu'il n'est pas dans ACTIVATION_REQUESTS. (TierType Expert). 
    /// Administré : PCF du client est présent dans la table DOSSIERS et qu'il est dans ACTIVATION_REQUESTS.
    /// </summary>
    ExpertSaas,

    /// <summary>
    /// On considère ce Type quand le client n'a plus de DOSSIER (on propose alors de souscrire un abonnement
    /// ==> TierType  Expert
    /// </summary>
    ExpertSaasExpire,

    /// <summary>
    /// PCF du client est présent dans la table DOSSIERS et qu'il n'est pas dans ACTIVATION_REQUESTS. (TierType Client).
    /// </summary>
    ClientMixte,

    /// <summary>
    /// PCF du client est présent dans la table DOSSIERS et qu'il est dans ACTIVATION_REQUESTS.
    /// </summary>
    ClientAdministre, // client présent dans la table DOSSIER et dans ACTIVATION_REQUESTS

    /// <summary>
    /// "PCF du client n'est présent dans la table DOSSIERS mais qu'il est dans ACTIVATION_REQUESTS (cas normal).
    /// OU on le considère aussi comme Autonome si le client n'a plus de DOSSIER SAAS (on propose alors de souscrire un abonnement) >> il est alors mis à jour dans ACTIVATION_REQUESTS. <br /> 
    /// Mais on crée pas un nouveau DOSSIER souscrit par un expert ou revendeur tant que l'abonnement n'est pas validé (trigger en base de donnée). <br />
    /// Cependant on garde un lien dans ACTIVATION_REQUESTS.EC et ACTIVATION_REQUESTS.ECPCF_CODE avec le revendeur ou l'expert si exist. <br />
    /// "
    /// </summary>
    ClientAutonome,

    /// <summary>
    /// La valeur par params a <c>false</c> cela empêche <c>GetSaasTierType</c> de changer le type saas
    /// </summary>
    NotClient
}
