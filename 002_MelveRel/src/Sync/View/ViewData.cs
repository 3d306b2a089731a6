/*
 * Keeps one GameObject per data item in step with GetData. Each Execute creates views for new ids,
 * updates every current view and removes views whose ids are gone. A tick counter stamped on each
 * view marks which ones were seen this pass.
 */
using System.Collections.Generic;
using MelveRel.Sync.System;
using UnityEngine;

namespace MelveRel.Sync.View {
    public class ViewGameObject {
        /// <summary>
        /// The tick of the last Execute that saw this view's item.
        /// </summary>
        public int Update;
        public GameObject Data;
    }
    public abstract class ViewData<T> : IViewData where T : ISData{
        protected Dictionary<ulong, ViewGameObject> views = new Dictionary<ulong, ViewGameObject>();
        private SViewSystem root;
        
        
        public SViewSystem Root => root;
        private int Update;
        
        public ViewData(SViewSystem root) {
            this.root = root;
        }

        public virtual void Execute() {
            Update++;
            var data = GetData();
            // The removal scan runs only when the counts differ or a view was created. For
            // example, with views {1,2} and data {2,3}, 3 is created and sets the flag, and 1
            // keeps an old stamp and is removed.
            var removeChange = data.Length != views.Count;
            foreach (var child in data) {
                if (!views.TryGetValue(child.Id, out var viewObject)) {
                    removeChange = true;
                    viewObject = new ViewGameObject(){Data = NewView(child)};
                    views.Add(child.Id, viewObject);
                }
                viewObject.Update = Update;
                ViewUpdate(child,viewObject.Data);
            }
            if (removeChange) {
                List<ulong> fix = new List<ulong>();
                foreach (var view in views) {
                    if (view.Value.Update != Update) {
                        fix.Add(view.Key);
                    }
                }
                foreach (var remove in fix) {
                    ViewRemove(views[remove].Data);
                    views.Remove(remove);
                }
            }
        }
        
        
        public abstract void ViewUpdate(T data,GameObject view);
        public abstract GameObject NewView(T data);
        public abstract T[] GetData();
        public T1 GetService<T1>() where T1 : SBaseSystem {
            return root.GetSystem<T1>();
        }
        public abstract void ViewRemove(GameObject view);
    }
}
