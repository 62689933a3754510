// The currencies a price or a store item is paid in.
public enum CurrencyType
{
	GOLD,
	CRYSTALS,
	REAL_MONEY,
	FREE
};
