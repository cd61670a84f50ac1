namespace Discovery.Client.Components.UserInformations.PersonalInformations {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UpdateEmailModalLoc___Copier {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UpdateEmailModalLoc___Copier() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Discovery.Client.Components.UserInformations.PersonalInformations.UpdateEmailModalLoc - Copier", typeof(UpdateEmailModalLoc___Copier).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        ///   Recherche une chaîne localisée semblable à Ancienne adresse mail
        /// </summary>
        public static string ActualEmail {
            get {
                return ResourceManager.GetString("ActualEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confirmer la nouvelle adresse mail
        /// </summary>
        public static string ConfirmEmail {
            get {
                return ResourceManager.GetString("ConfirmEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse mail
        /// </summary>
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non définie
        /// </summary>
        public static string EmailNotSet {
            get {
                return ResourceManager.GetString("EmailNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afin de modifier votre adresse mail veuillez saisir votre nouvelle adresse mail et confirmer la
        /// </summary>
        public static string Explanations {
            get {
                return ResourceManager.GetString("Explanations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La nouvelle adresse mail doit être différente de l&apos;ancienne
        /// </summary>
        public static string FieldActualAndNewEmailEqual {
            get {
                return ResourceManager.GetString("FieldActualAndNewEmailEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La confirmation n&apos;est pas identique
        /// </summary>
        public static string FieldConfirmNewEmailDifferent {
            get {
                return ResourceManager.GetString("FieldConfirmNewEmailDifferent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez confirmer votre adresse mail
        /// </summary>
        public static string FieldConfirmNewEmailMandatory {
            get {
                return ResourceManager.GetString("FieldConfirmNewEmailMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette adresse mail est déjà utilisée
        /// </summary>
        public static string FieldEmailAlreadyUsed {
            get {
                return ResourceManager.GetString("FieldEmailAlreadyUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le format de l&apos;adresse mail est invalide
        /// </summary>
        public static string FieldEmailInvalid {
            get {
                return ResourceManager.GetString("FieldEmailInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez saisir votre adresse mail
        /// </summary>
        public static string FieldNewEmailMandatory {
            get {
                return ResourceManager.GetString("FieldNewEmailMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à */ Champs obligatoires
        /// </summary>
        public static string Mandatory {
            get {
                return ResourceManager.GetString("Mandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Champs obligatoires
        /// </summary>
        public static string MandatoryField {
            get {
                return ResourceManager.GetString("MandatoryField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à *Note : votre adresse mail est votre identifiant pour accéder à la e-Complémenaire 
        /// </summary>
        public static string ModificationEmailInfoTooltipText {
            get {
                return ResourceManager.GetString("ModificationEmailInfoTooltipText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à *Note : votre adresse mail est votre identifiant pour accéder à l&apos;espace e-services 
        /// </summary>
        public static string ModificationEmailInfoTooltipText_Lot1 {
            get {
                return ResourceManager.GetString("ModificationEmailInfoTooltipText_Lot1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle adresse mail
        /// </summary>
        public static string NewEmail {
            get {
                return ResourceManager.GetString("NewEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le champ mot de passe doit etre renseigné pour poursuivre.
        ///Ce mot de passe vous est demandé pour assurer la sécurité de votre espace personnel e-services. 
        /// </summary>
        public static string PasswordReminding {
            get {
                return ResourceManager.GetString("PasswordReminding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler
        /// </summary>
        public static string ResetButtonText {
            get {
                return ResourceManager.GetString("ResetButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modification en cours
        /// </summary>
        public static string SaveButtonLoadingText {
            get {
                return ResourceManager.GetString("SaveButtonLoadingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivant
        /// </summary>
        public static string SaveButtonText {
            get {
                return ResourceManager.GetString("SaveButtonText", resourceCulture);
            }
        }
    }
}
