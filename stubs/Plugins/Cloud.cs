// Stand-in for the cloud save plugin's base classes (the cloud is not rebuilt): what a saved component gives and takes.
using System;
using UnityEngine;

namespace Cloud
{
    public abstract class DataBehaviour : MonoBehaviour
    {
        public abstract int length();
        public abstract void fill(byte[] data, int start);
        public abstract void sync(byte[] data, int start, int size, DataVersion exVersion);
        public abstract void register_onchange(Action onchange);
    }

    public class DataVersion
    {
    }
}
