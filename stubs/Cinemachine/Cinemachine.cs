// Stand-in for Cinemachine: a virtual camera that keeps its priority.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public int m_Priority;
    }
}
