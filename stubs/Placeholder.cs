// Stand-in for the Unity engine (see README): filled by the stubs work.
namespace UnityEngine { }
