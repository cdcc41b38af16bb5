/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;

namespace LANRIDOR
{
	public class LANRIDORMenu : MonoBehaviour
	{
	}
}
