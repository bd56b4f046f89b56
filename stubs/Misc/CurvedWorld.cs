// Stand-in for VacuumShaders Curved World (a shader bend controller): plain components holding the bend settings.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public Transform pivotPoint;
        public float _V_CW_Bend_X, _V_CW_Bend_Z, _V_CW_Bias_X, _V_CW_Bias_Z;
    }

    public class CurvedWorld_EagleEye : MonoBehaviour
    {
        public float fieldOfView;
    }
}
