/*
 * Class-only attribute that stores a single path name string.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class BundleRootPathAttribute : Attribute
{
	public readonly string pathName;

	public BundleRootPathAttribute(string pathName)
	{
		this.pathName = pathName;
	}
}
