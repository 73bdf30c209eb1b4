namespace Ralvidor.Essentials
{
    /// <summary>Коды ошибок разбора IP-адреса.</summary>
    public enum IPAddressParseError
    {
        /// <summary>Все в порядке.</summary>
        OK,
        /// <summary>Недостаточно символов..</summary>
        Incomplete,
        /// <summary>Часть не определена.</summary>
        PartNotDefined,
        /// <summary>Часть не коректна.</summary>
        PartOutOfRange,
        /// <summary>Неверный символ.</summary>
        PartInvalidCharacter,
    }
}
