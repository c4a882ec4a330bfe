/*
 * A component with no fast-access fields of its own. Reads and writes above level 0 are passed on
 * with the level lowered by one, and tokens it cannot find are looked up with the level raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.Sequences;
using Ixtarex.Util;
using Math = System.Math;

namespace Game.CharacterState
{
	public class CutsceneAvailableTagComponent : Ixtarex.Engine.Component, IFastAccess
	{
		private static Dictionary<FastTokenKey, int> __FastAccessMap;

		void IFastAccess.SetFastValue(int token, int level, object value)
		{
			// This class holds no values at level 0, so writes at that level are dropped.
			if (level != 0)
			{
				__n93c51a8a61f0a7dde6eca4fe(token, (level - 1), value);
				return;
			}
		}

		object IFastAccess.GetFastValue(int token, int level)
		{
			object _default73 = null;
			if (level != 0)
			{
				// Reads at level 0 return null.
				_default73 = __n7e112281d370f3d69a0cd4d1(token, (level - 1));
			}
			return _default73;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		protected static int GetFastToken(FastTokenKey fastTokenKey, int level)
		{
			if (null == __FastAccessMap)
			{
				__FastAccessMap = new Dictionary<FastTokenKey, int>(0);
			}
			int v;
			// The map starts empty, so lookups miss and go to the base lookup with level+1. A hit
			// packs the level into bit 24 and up, so level 2 adds 0x2000000.
			if (!__FastAccessMap.TryGetValue(fastTokenKey, out v))
			{
				v = Ixtarex.Engine.Component.__ne3d4c169e652bd281002979e(fastTokenKey, (level + 1));
				return v;
			}
			v = (v | (level << 24));
			return v;
		}
	}
}
