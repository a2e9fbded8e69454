namespace Home.Utils
{
    /// <summary>
    /// Résultat de la vérification d'une clé d'activation
    /// </summary>
    public enum ActivationKeyValidationResult
    {
        /// <summary>Clé validée par le service d'activation</summary>
        VALIDATED,
        /// <summary>Service injoignable : clé reconnue par l'empreinte enregistrée sur ce poste</summary>
        VALIDATED_WITH_LOCAL_PROCESS,
        /// <summary>Clé validée, mais déjà utilisée par un autre utilisateur</summary>
        VALIDATED_FOR_OTHER_USER,
        /// <summary>Clé refusée</summary>
        NOT_VALIDATED
    }
}
