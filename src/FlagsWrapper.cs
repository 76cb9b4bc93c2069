/// <summary>
/// Holds the flags of enum T as bits of one int. Has is true only when every bit of the mask is
/// set, so a zero mask always passes. Set, Reset and Toggle OR, clear or flip bits, and the
/// unboxing casts need an int-based T.
/// </summary>
public class FlagsWrapper<T> where T : struct
{
	private int iFlags;

	public FlagsWrapper(T flags)
	{
		iFlags = (int)(object)flags;
	}

	public FlagsWrapper(int flags)
	{
		iFlags = flags;
	}

	public FlagsWrapper()
	{
	}

	public bool Has(T mask)
	{
		var bits = (int)(object)mask;
		return (iFlags & bits) == bits;
	}

	public void Set(T mask)
	{
		iFlags |= (int)(object)mask;
	}

	public void Set(T mask, bool value)
	{
		if (value)
		{
			Set(mask);
		}
		else
		{
			Reset(mask);
		}
	}

	public void Reset(T mask)
	{
		iFlags &= ~(int)(object)mask;
	}

	public void Toggle(T mask)
	{
		iFlags ^= (int)(object)mask;
	}

	public T Get()
	{
		return (T)(object)iFlags;
	}
}
