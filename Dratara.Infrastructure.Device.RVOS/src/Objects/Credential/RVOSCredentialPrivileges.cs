namespace Dratara.Infrastructure.Device.RVOS.Objects.Credential
{
    /// <summary>
    /// Otvorenie prístupových dverí funkčnou klávesou TOGGLE na prístupovom mieste pri povolenom prístupe.
    /// </summary>
    public enum ToggleFunctionPrivileges
    {
        /// <summary>
        /// Funkčná klávesa TOGGLE je nealtívna.
        /// </summary>
        TOGGLE_FUNCTION_INACTIVE,

        /// <summary>
        /// Funkčná klávesa TOGGLE je aktívna.
        /// </summary>
        TOGGLE_FUNCTION_ACTIVE
    }

    /// <summary>
    /// Spôsob párovania prístupových práv osoby according to
    /// access_control_method a ak bola zaevidovaná platnosť karty.
    /// </summary>
    public enum AccessMatchingPrivileges
    {
        /// <summary>
        /// podľa skupiny, do ktorej patrí dvere podľa localDoorId
        /// </summary>
        ACCESS_ACCORDING_TO_DOOR_GROUP_ID,

        /// <summary>
        /// podľa ID dverí localDoorId
        /// </summary>
        ACCESS_ACCORDING_TO_DOOR_ID
    }

    /// <summary>
    /// Nastavenie kódu pre uvoľnenie dverí
    /// </summary>
    public enum UnlockTime
    {
        /// <summary>
        /// Relé sa otvorí na dobu nastaveného defaultného uvoľnovacieho času.
        /// Dobu môže upraviť osoba s nastaveným oprávneným rozšíreným uvoľnením.
        /// </summary>
        UNLOCK_TIME_DEFAULT,

        /// <summary>
        /// Relé sa otvorí na čas nastaveného rozšíreného uvolňovacieho času.
        /// Relé nie je oprávnená otvoriť osoba, ktorá nemá nastavené oprávnené rozšírené uvoľnenie.
        /// </summary>
        UNLOCK_TIME_EXTENDED
    }

    /// <summary>
    /// Určenie priorít čísla karty s čiernou listinou. Čierna listina má vyššiu prioritu.
    /// </summary>
    public enum BlockingCardPrivileges
    {
        /// <summary>
        /// Karta karta nie je blokovaná.
        /// </summary>
        BLOCKING_CARD_DISABLED,

        /// <summary>
        /// Karta je blokovaná, vstup neumožňuje, prístup je úplne zakázaný.
        /// </summary>
        BLOCKING_CARD_ENABLED
    }

    /// <summary>
    /// Povolenie prevádzkovať kartu v režime Proprietary Blocking
    /// </summary>
    public enum FastBlockingPrivileges
    {
        /// <summary>
        /// Karta nie je oprávnene toto prevádzkovať
        /// </summary>
        FAST_BLOCKING_DISABLED,

        /// <summary>
        /// Karta je oprávnene toto prevádzkovať
        /// </summary>
        FAST_BLOCKING_ENABLED
    }

    /// <summary>
    /// Povolenie prevádzkovať kartu v režime Proprietary Office Card
    /// </summary>
    public enum OfficeCardPrivileges
    {
        /// <summary>
        /// Karta nie je oprávnene toto prevádzkovať
        /// </summary>
        OFFICE_CARD_DISABLED,

        /// <summary>
        /// Karta je oprávnene toto prevádzkovať
        /// </summary>
        OFFICE_CARD_ENABLED
    }
}
