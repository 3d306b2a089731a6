/*
 * Tracks started state: OnInit sets isStart and completes immediately, and OnClose clears it.
 */
using System.Threading.Tasks;

namespace MelveRel.Runtime.System;

public abstract class SystemBase
{
    protected bool isStart;

    public virtual Task OnInit()
    {
        isStart = true;
        return Task.CompletedTask;
    }

    public virtual void OnClose()
    {
        isStart = false;
    }
}
