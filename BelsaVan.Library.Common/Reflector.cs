using System;
using System.Reflection;
namespace BelsaVan.Library.Common
{
	/// <summary>
	/// Defines some reflection methods.
	/// </summary>
	public sealed class Reflector
	{
		private Reflector()
		{
		}

		/// <summary>
		/// Get the property of the specified instance.
		/// </summary>
		/// <param name="instance">The instance from which to get the property.</param>
		/// <returns>The specified property of the instance of the specified type.</returns>
		public static object GetProperty (object instance,string name)
		{
			// A null instance throws here. Use the Type overloads when calling static members.
			Type type = instance.GetType ();
			// The flags include Static and Instance, so both kinds of public property are found.
			// Ambiguity or absence surfaces as an exception from InvokeMember.
			return type.InvokeMember (name,BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public,null,instance,null);
		}

		/// <summary>
		/// Get the property of the specified instance.
		/// </summary>
		/// <param name="type">The type of the specified instance.</param>
		/// <param name="instance">The instance from which to get the property.</param>
		/// <returns>The specified property of the instance of the specified type.</returns>
		public static object GetProperty (Type type,object instance,string name)
		{
			// For a static property, instance may be null.
			return type.InvokeMember (name,BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public,null,instance,null);
		}

		/// <summary>
		/// Invokes the specified method.
		/// </summary>
		/// <param name="instance">The instance from which to invoke.</param>
		/// <returns>The returned object of the specified method.</returns>
		public static object InvokeMethod (object instance,string name,object[] args)
		{
			Type type = instance.GetType ();
			// Overloads are chosen by the default binder from the runtime types of args.
			return type.InvokeMember (name,BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public,null,instance,args);
		}

		/// <summary>
		/// Invokes the specified method.
		/// </summary>
		/// <param name="type">The type of the specified instance.</param>
		/// <param name="instance">The instance from which to invoke.</param>
		/// <returns>The returned object of the specified method.</returns>
		public static object InvokeMethod (Type type,object instance,string name,object[] args)
		{
			return type.InvokeMember (name,BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public,null,instance,args);
		}
	}
}
