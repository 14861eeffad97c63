/*
 * Method attribute that carries a cache lifetime in seconds, read back through ExpireTime.
 */
using System;

[AttributeUsage (AttributeTargets.Method)]
public class CacheResponseAttribute : Attribute
{
	public CacheResponseAttribute (double seconds)
	{
		this.ExpireTime = seconds;
	}
	
	public double ExpireTime { get; private set; }
}
