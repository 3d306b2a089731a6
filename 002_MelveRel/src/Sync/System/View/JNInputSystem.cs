/*
 * Carries player input through the frame sync. Local code fills one input object per type through
 * Input<T>(), and Dequeue encodes them into a JNFrameInputs and resets them. Received frame inputs
 * are grouped by NId through Enqueue. Each sync update decodes them into SInputs, keyed by NId and
 * then by client id, which the SInput methods read. TClass maps input types to NIds in both
 * directions, and TNewClass holds one instance per type to decode with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Google.Protobuf;
using MelveRel.Runtime.Util.Types;
using Newtonsoft.Json;

namespace MelveRel.Sync.System.View {

    public class JNInputJson : JNInputBase {
        public byte[] Encoder() {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
        }
        public virtual object Decoder(byte[] bytes) {
            // Deserializes into the runtime type of this instance, so the instance kept for a
            // subclass decodes into that subclass.
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), GetType());
        }
    }

    public abstract class JNInputSystem : SLogicSystem {
        
        protected abstract KeyValue<Type, int> TClass { get; }

        protected Dictionary<Type, JNInputBase> TNewClass = new Dictionary<Type, JNInputBase>();
        protected readonly Dictionary<int, JNInputBase> UIInputs = new Dictionary<int, JNInputBase>();
        protected readonly Dictionary<int, Dictionary<int, JNInputBase>> SInputs = new Dictionary<int, Dictionary<int, JNInputBase>>();
        protected Dictionary<int, List<JNFrameInput>> frame = new Dictionary<int, List<JNFrameInput>>();

        /// <summary>
        /// These virtual calls run before any derived constructor body, so TClass and OnInit must
        /// not rely on state that body sets.
        /// </summary>
        protected JNInputSystem() {
            OnInit();
            OnApply();
        }

        protected virtual void OnInit() {
        }

        protected virtual void OnApply() {
            TNewClass.Clear();
            foreach (var type in TClass.Keys) {
                TNewClass.Add(type, Activator.CreateInstance(type) as JNInputBase);
            }
        }

        public void Enqueue(JNFrameInput input) {
            if (!frame.ContainsKey(input.NId)) {
                frame[input.NId] = new List<JNFrameInput>();
            }
            frame[input.NId].Add(input);
        }

        public override void OnSyncUpdate(int dt) {
            base.OnSyncUpdate(dt);
            UpdateSInputs();
        }

        /// <summary>
        /// The decoded input of one client for the current tick, or null.
        /// </summary>
        public JNInputBase SInput<T>(int clientId) where T : JNInputBase, new() {
            var nid = TClass.Key2Value(typeof(T));
            if (SInputs.TryGetValue(nid, out var inputs)) {
                inputs.TryGetValue(clientId, out var input);
                return input;
            }
            return null;
        }

        public Dictionary<int, JNInputBase> SInput<T>() where T : JNInputBase, new() {
            var nid = TClass.Key2Value(typeof(T));
            if (SInputs.TryGetValue(nid, out var inputs)) {
                return inputs;
            }
            // An empty dictionary that is not stored, so adding to it has no effect on SInputs.
            return new Dictionary<int, JNInputBase>();
        }

        public JNInputBase SInputOne<T>() where T : JNInputBase, new() {
            var nid = TClass.Key2Value(typeof(T));
            if (SInputs.TryGetValue(nid, out var inputs)) {
                if (inputs.Count > 0) {
                    // Which client's input this is follows the dictionary's enumeration order.
                    return inputs.Values.First();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the same object until Dequeue clears it, so callers fill it in place during a
        /// frame.
        /// </summary>
        public T Input<T>() where T : JNInputBase, new() {
            lock (UIInputs) {
                var nid = TClass.Key2Value(typeof(T));
                if (!UIInputs.TryGetValue(nid, out var input)) {
                    input = new T();
                    UIInputs[nid] = input;
                }
                return (T)input;
            }
        }

        public JNFrameInputs Dequeue() {
            lock (UIInputs) {
                var inputs = new JNFrameInputs();
                foreach (var nid in UIInputs.Keys) {
                    var frameInput = new JNFrameInput();
                    frameInput.NId = nid;
                    frameInput.Input = ByteString.CopyFrom(UIInputs[nid].Encoder());
                    inputs.Inputs.Add(frameInput);
                }
                // Clears after encoding, so the next frame starts from fresh inputs; SInputs is
                // not touched.
                UIInputs.Clear();
                return inputs;
            }
        }

        public void UpdateSInputs() {
            // Rebuilt each update, so it holds only inputs received since the last one. For the
            // same NId and client, the later input wins. Lists are cleared but their keys stay.
            SInputs.Clear();
            foreach (var child in frame) {
                foreach (var input in child.Value) {
                    var type = TClass.Value2Key(input.NId);
                    if (!SInputs.TryGetValue(input.NId, out var inputs)) {
                        inputs = new Dictionary<int, JNInputBase>();
                        SInputs.Add(input.NId, inputs);
                    }
                    // Throws if the NId is not registered in TClass, because TNewClass has no
                    // entry for it.
                    inputs[input.ClientId] = TNewClass[type].Decoder(input.Input.ToByteArray()) as JNInputBase;
                }
                child.Value.Clear();
            }
        }
    }
}
