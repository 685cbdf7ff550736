// Stand-in for PriveLio.Context, the SDK's holder of its service instances (store, ads).
using UnityEngine;

namespace PriveLio
{
    public static class Context
    {
        public static Store.UncleBill UncleBill = new Store.UncleBill();
        public static AdManager AdManager = new AdManager();

        static Context()
        {
            Engine.Resetting += () => { UncleBill = new Store.UncleBill(); AdManager = new AdManager(); };
        }
    }
}
