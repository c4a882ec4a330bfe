using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Ixtarex.Aspects
{
	/// <summary>
	/// Marks a type that gets an IFastAccess interface implementation
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class FastAccessAttribute : Attribute
	{
	}

	/// <summary>
	/// Helper class to get faster access to dynamic members
	/// </summary>
	public static class FastAccess
	{
		private struct TypeMemberInfo : IEquatable<TypeMemberInfo>
		{
			public TypeMemberInfo(Type type, MemberInfo memberInfo)
				: this()
			{
				this.Type = type;
				this.MemberInfo = memberInfo;
			}

			public Type Type { get; private set; }
			public MemberInfo MemberInfo { get; private set; }

			public bool Equals(TypeMemberInfo other)
			{
				// MemberInfo is compared by reference, so a distinct MemberInfo instance for the
				// same member adds a separate cache entry.
				return this.Type == other.Type && this.MemberInfo == other.MemberInfo;
			}

			public override int GetHashCode()
			{
				return 391 + 23 * this.Type.GetHashCode() + this.MemberInfo.GetHashCode();
			}
		}

		private static ConcurrentDictionary<Type, MethodInfo> getFastTokenMethods = new ConcurrentDictionary<Type, MethodInfo>();
		private static ConcurrentDictionary<TypeMemberInfo, int> fastTokens = new ConcurrentDictionary<TypeMemberInfo, int>();

		private static FastTokenKey GetFastTokenKey(MemberInfo member)
		{
			// Every member lacking this information shares the same "!unknown" key.
			if (member == null || member.DeclaringType == null || member.DeclaringType.Module?.Name == null || member.DeclaringType.Name == null)
				return new FastTokenKey("!unknown", "!unknown");
			// A member Bar of type Foo in namespace Ns in module Lib.dll gives the key
			// ("[Lib.dll]Ns.Foo", "Bar"). A null namespace leaves nothing between "]" and ".".
			return new FastTokenKey("[" + member.DeclaringType.Module.Name + "]" + member.DeclaringType.Namespace + "." + member.DeclaringType.Name, member.Name);
		}

		/// <summary>
		/// Obtains a fast access token for a member
		/// </summary>
		/// <param name="fastAccess"></param>
		/// <param name="member"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int GetFastToken(this IFastAccess fastAccess, MemberInfo member)
		{
			return GetFastToken(fastAccess.GetType(), member);
		}

		/// <summary>
		/// Gets the fast value referenced by a token
		/// </summary>
		/// <param name="fastAccess"></param>
		/// <param name="token"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static object GetFastValue(this IFastAccess fastAccess, int token)
		{
			// The low 24 bits hold the member index and the bits above hold the level, so
			// 0x02000005 gives index 5 and level 2. The shift is arithmetic, so a negative token
			// yields a negative level.
			return fastAccess.GetFastValue(token & 0xFFFFFF, token >> 24);
		}

		/// <summary>
		/// Sets a fast value referenced by a token
		/// </summary>
		/// <param name="fastAccess"></param>
		/// <param name="token"></param>
		/// <param name="value"></param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetFastValue(this IFastAccess fastAccess, int token, object value)
		{
			// Splits the token the same way as GetFastValue: low 24 bits for the index, upper bits
			// for the level.
			fastAccess.SetFastValue(token & 0xFFFFFF, token >> 24, value);
		}

		/// <summary>
		/// Obtains the fast token for a member
		/// </summary>
		/// <param name="type"></param>
		/// <param name="member"></param>
		/// <returns></returns>
		public static int GetFastToken(Type type, MemberInfo member)
		{
			// The result is cached per (type, member) pair, including a result of 0. Under
			// contention the factory may run more than once for the same pair, but only one value
			// is stored. A factory that throws stores nothing.
			return fastTokens.GetOrAdd(new TypeMemberInfo(type, member), info => GetFastTokenInternal(info));
		}

		private static int GetFastTokenInternal(TypeMemberInfo info)
		{
			if (info.Type == null && info.MemberInfo == null)
				throw new ArgumentNullException("info.Type, info.MemberInfo");
			if (info.Type == null)
				throw new ArgumentNullException("info.Type");
			if (info.MemberInfo == null)
				throw new ArgumentNullException("info.MemberInfo");
			try
			{
				var fastAccessAttribute = GetFastTokenMethod(info.Type);
				if (fastAccessAttribute != null)
				{
					if (info.Type.IsValueType)
					{
						// For value types, calls are serialized by locking on the cached
						// MethodInfo, which is shared by every caller for that type.
						lock (fastAccessAttribute)
						{
							// The arguments are the token key and an int 0. They must match the
							// generated method's parameters, or Invoke throws.
							return (int)fastAccessAttribute.Invoke(null, new object[] { GetFastTokenKey(info.MemberInfo), 0 });
						}
					}
					return (int)fastAccessAttribute.Invoke(null, new object[] { GetFastTokenKey(info.MemberInfo), 0 });
				}
				// 0 means the type has no generated token method.
				return 0;
			}
			catch (Exception ex)
			{
				// Wraps any failure, including exceptions raised inside the invoked method, and
				// names both the member and the target type.
				throw new FastAccessException("Token acquisition error for member '" + info.MemberInfo.DeclaringType.FullName + "." + info.MemberInfo.Name + "' targeting type '" + info.Type.FullName + "'", ex);
			}
		}

		/// <summary>
		/// Gets the static GetFastToken for the given type
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private static MethodInfo GetFastTokenMethod(Type type)
		{
			return getFastTokenMethods.GetOrAdd(type, t => GetFastTokenMethodInternal(t));
		}

		/// <summary>
		/// Gets the static GetFastToken for the given type
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private static MethodInfo GetFastTokenMethodInternal(Type type)
		{
			// Looks up the generated static (FastTokenKey, int) token method declared directly on
			// the type, whatever name the weaver gave it. Returns null when it is absent, and that
			// null is also cached.
			return type.GetMethods(BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.NonPublic).FirstOrDefault(m => m.ReturnType == typeof(int) && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(FastTokenKey), typeof(int) }));
		}
	}

	/// <summary>
	/// Key to obtain a fast token
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct FastTokenKey
	{
		/// <summary>
		/// The type name
		/// </summary>
		public string TypeName;

		/// <summary>
		/// The member name
		/// </summary>
		public string MemberName;

		/// <summary>
		/// Create a new fast token key
		/// </summary>
		/// <param name="typeName"></param>
		/// <param name="memberName"></param>
		public FastTokenKey(string typeName, string memberName)
		{
			this.TypeName = typeName;
			this.MemberName = memberName;
		}

		/// <summary>
		/// Checks for equality against other
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(FastTokenKey other)
		{
			return this.TypeName == other.TypeName && this.MemberName == other.MemberName;
		}

		/// <summary>
		/// Generates the hash code
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// TypeName and MemberName must be non-null, or GetHashCode throws.
			return (unchecked(17 * 23) + this.TypeName.GetHashCode()) * 23 + this.MemberName.GetHashCode();
		}
	}

	/// <summary>
	/// Interface to implement regular fast access 
	/// </summary>
	public interface IFastAccess
	{
		/// <summary>
		/// Sets the fast value
		/// </summary>
		/// <param name="token"></param>
		/// <param name="level"></param>
		/// <param name="value"></param>
		void SetFastValue(int token, int level, object value);

		/// <summary>
		/// Gets the fast value
		/// </summary>
		/// <param name="token"></param>
		/// <param name="level"></param>
		object GetFastValue(int token, int level);
	}
}
