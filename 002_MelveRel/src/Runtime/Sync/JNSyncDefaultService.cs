/*
 * Builds and drives a sync feature. Initialize creates the contexts, then adds a random system
 * followed by logic, data and view systems, wiring each with Sync and Contexts. Execute passes the
 * base step to the main-thread dispatcher's Enqueue instead of running it. MExecute and the
 * TStartExecute background loop both set TickTime and then call Execute. Simulate is a separate
 * path that updates the sync-cycle systems with DeltaTime, then the contexts.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using Entitas;
using MelveRel.Runtime.Util;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Frame.Service;
using MelveRel.Sync.System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MelveRel.Runtime.Sync;

public abstract class JNSyncDefaultService : JNSyncService
{
    private SBaseSystem[] _allSystems;
    public JNContexts Contexts;

    private Thread thread;

    //现实时间与逻辑时间
    protected int TickTime;

    public JNSyncDefaultService()
    {
        // Touches the dispatcher singleton at construction, before any Execute enqueues onto it.
        var _ = SingletonScene<UnityMainThreadDispatcher>.Instance;
    }

    protected sealed override JNBaseSystem[] AllSystems => _allSystems;

    public abstract bool IsStartGame { get; }

    public override void Initialize()
    {
        base.Initialize();
        Contexts = CreateContexts();
        Contexts.Sync = this;
        Contexts.InitReference(this);
        List<SBaseSystem> sBaseSystems = new List<SBaseSystem>();
        //--system
        sBaseSystems.Add(CreateRandom());
        sBaseSystems.AddRange(NewLogicSystems());
        sBaseSystems.AddRange(NewDataSystems());
        sBaseSystems.AddRange(NewViewSystems());
        //--
        _allSystems = sBaseSystems.ToArray();
        // Sync and Contexts are set before Add, because Add calls OnSyncStart on logic systems.
        foreach (var sBaseSystem in _allSystems)
        {
            sBaseSystem.Sync = this;
            sBaseSystem.Contexts = Contexts;
            Add(sBaseSystem);
        }
        Debug.Log("Initialize");
    }

    public void Dispose()
    {
        Cleanup();
        // Clearing the field ends a running TStartExecute loop after its current pass.
        thread = null;
    }

    public override Systems Add(ISystem system)
    {
        if (system is SLogicSystem s)
        {
            s.OnSyncStart();
        }

        return base.Add(system);
    }

    public virtual JNContexts CreateContexts()
    {
        return new JNContexts();
    }

    public virtual JNRandomSystem CreateRandom()
    {
        return new JNRandomSystem(1000);
    }

    public virtual SLogicSystem[] NewLogicSystems()
    {
        return Array.Empty<SLogicSystem>();
    }

    public virtual SDataSystemBase[] NewDataSystems()
    {
        return Array.Empty<SDataSystemBase>();
    }

    public virtual SViewSystem[] NewViewSystems()
    {
        return Array.Empty<SViewSystem>();
    }

    public override void Execute()
    {
        SingletonScene<UnityMainThreadDispatcher>.Instance.Enqueue(base.Execute);
    }

    public void MExecute(int ms = -1)
    {
        if (ms <= -1)
        {
            // Negative ms falls back to frame time, truncated: a deltaTime of 0.0167 gives 16.
            ms = (int)(Time.deltaTime * 1000);
        }

        TickTime = ms;
        Execute();
    }

    public void TStartExecute(int ms = -1)
    {
        if (ms <= -1)
        {
            ms = DeltaTime;
        }

        // Calling TStartExecute again overwrites the field, so the earlier loop exits after its
        // next pass.
        thread = new Thread(() =>
        {
            // Loops until stopped, that is while it is still the service's thread. Each pass sleeps
            // ms, then queues one step.
            while (thread == Thread.CurrentThread)
            {
                Thread.Sleep(ms);
                TickTime = ms;
                Execute();
            }
        });
        thread.Start();
    }

    public void TStopExecute()
    {
        // The loop checks only after sleeping and stepping, so one more Execute can follow this
        // call.
        thread = null;
    }

    public void Simulate()
    {
        // Runs in add order, before the contexts simulate.
        for (var i = 0; i < _syncSystems.Count; i++)
        {
            _syncSystems[i].OnSyncUpdate(DeltaTime);
        }

        Contexts.Simulate();
    }
}
