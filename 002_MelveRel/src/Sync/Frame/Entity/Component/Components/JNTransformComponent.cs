/*
 * Holds an entity's fixed-point position. JNContext adds it to every entity, and JNEntity.Position
 * reads it.
 */
using MelveRel.Math;
using MelveRel.Sync.Entity.Component;
using MelveRel.Sync.Frame.Entity.Components;
using MelveRel.Sync.Frame.Service;
using MelveRel.Sync.System;

namespace MelveRel.Sync.Frame.Entity.Component.Components
{
    public class JNTransformComponent : JNComponent
    {
        public LVector3 Position;
    }
}
