/*
 * System with an overridable async Init that completes at once by default.
 */
using Cysharp.Threading.Tasks;
using Entitas;

namespace MelveRel.Runtime.System;

public class JNSystemLoad : ISystem
{
	public virtual async UniTask Init()
	{
	}
}
