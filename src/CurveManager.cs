/*
 * Scene-wide holder of three curves, reached through Singleton<CurveManager>.Instance.
 */
using UnityEngine;

namespace Skeletomb
{
	public class CurveManager : Singleton<CurveManager>
	{
		public AnimationCurve BasicCurve;
		public AnimationCurve ShowCurve;
		public AnimationCurve HideCurve;
	}
}
