/*
 * Lets any instance be tested as a bool: true when non-null.
 */
using System;
public class Nullable  {
	
	public static implicit operator bool(Nullable o)
	{
		return !(o == null);
	}
 
}
