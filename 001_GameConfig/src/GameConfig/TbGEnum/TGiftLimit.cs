namespace GameConfig.TbGEnum
{
    /// <summary>
    /// How often a gift may be bought; TbGGift.LimitValue gives the count per period.
    /// </summary>
    public enum TGiftLimit
    {
        /// <summary>
        /// No limit.
        /// </summary>
        None = 0,
        /// <summary>
        /// The count resets every day.
        /// </summary>
        Daily = 1,
        /// <summary>
        /// The count resets every week.
        /// </summary>
        Weekly = 2,
        /// <summary>
        /// The count never resets.
        /// </summary>
        Permanent = 3,
    }

}
