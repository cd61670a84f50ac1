namespace Discovery.Client.Components.UserInformations.PersonalInformations {
    /// <summary>
    ///   Une classe de ressource fortement typée de recherche de chaînes localisées, etc.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UpdateEmailModalLoc {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UpdateEmailModalLoc() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Discovery.Client.Components.UserInformations.PersonalInformations.UpdateEmailModalLoc" +
                            "", typeof(UpdateEmailModalLoc).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes les
        ///   recherches de ressources fortement typées à l'aide de cette classe de ressource.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;e-mail actuel.
        /// </summary>
        public static string ActualEmail {
            get {
                return ResourceManager.GetString("ActualEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confirmer.
        /// </summary>
        public static string ConfirmEmail {
            get {
                return ResourceManager.GetString("ConfirmEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à E-mail.
        /// </summary>
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non renseigné.
        /// </summary>
        public static string EmailNotSet {
            get {
                return ResourceManager.GetString("EmailNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remplissez le formulaire suivant pour changer l&apos;adresse électronique. Vous utiliserez la nouvelle adresse pour vous connecter.
        /// </summary>
        public static string Explanations {
            get {
                return ResourceManager.GetString("Explanations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;adresse actuelle et la nouvelle adresse ne doivent pas être identiques..
        /// </summary>
        public static string FieldActualAndNewEmailEqual {
            get {
                return ResourceManager.GetString("FieldActualAndNewEmailEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;adresse de confirmation et la nouvelle adresse doivent être identiques..
        /// </summary>
        public static string FieldConfirmNewEmailDifferent {
            get {
                return ResourceManager.GetString("FieldConfirmNewEmailDifferent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créez une nouvelle adresse..
        /// </summary>
        public static string FieldConfirmNewEmailMandatory {
            get {
                return ResourceManager.GetString("FieldConfirmNewEmailMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette adresse est déjà utilisée.
        /// </summary>
        public static string FieldEmailAlreadyUsed {
            get {
                return ResourceManager.GetString("FieldEmailAlreadyUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;adresse électronique n&apos;est pas dans un format valide.
        /// </summary>
        public static string FieldEmailInvalid {
            get {
                return ResourceManager.GetString("FieldEmailInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renseignez la nouvelle adresse..
        /// </summary>
        public static string FieldNewEmailMandatory {
            get {
                return ResourceManager.GetString("FieldNewEmailMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renseignez l&apos;adresse actuelle..
        /// </summary>
        public static string FieldPasswordMandatory {
            get {
                return ResourceManager.GetString("FieldPasswordMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Obligatoire.
        /// </summary>
        public static string Mandatory {
            get {
                return ResourceManager.GetString("Mandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à * Champ obligatoire.
        /// </summary>
        public static string MandatoryField {
            get {
                return ResourceManager.GetString("MandatoryField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention, vous allez modifier l&apos;identifiant utilisé dans divers espaces et outils du groupe. Ce changement sera appliqué sur tous les espaces et outils et personne d&apos;autre ne pourra se connecter en utilisant le même identifiant..
        /// </summary>
        public static string ModificationEmailInfoTooltipText {
            get {
                return ResourceManager.GetString("ModificationEmailInfoTooltipText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ce changement concerne l’accès à l’espace personnel {cockpit}. Pour changer votre identifiant utilisé dans les outils partagés avec des collègues (ex : Zimbra), veuillez contacter un administrateur du {cockpitName}..
        /// </summary>
        public static string ModificationEmailInfoTooltipText_Lot1 {
            get {
                return ResourceManager.GetString("ModificationEmailInfoTooltipText_Lot1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle adresse.
        /// </summary>
        public static string NewEmail {
            get {
                return ResourceManager.GetString("NewEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pour continuer, nous avons besoin de vous demander votre mot de passe pour vérifier que vous êtes la personne gérant ce compte..
        /// </summary>
        public static string PasswordReminding {
            get {
                return ResourceManager.GetString("PasswordReminding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        public static string ResetButtonText {
            get {
                return ResourceManager.GetString("ResetButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarde en cours.
        /// </summary>
        public static string SaveButtonLoadingText {
            get {
                return ResourceManager.GetString("SaveButtonLoadingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarder.
        /// </summary>
        public static string SaveButtonText {
            get {
                return ResourceManager.GetString("SaveButtonText", resourceCulture);
            }
        }
    }
}
