using UnityEngine;

namespace MeshBrush
{
	public class SaveCombinedMesh : MonoBehaviour
	{
		/// <summary>
		/// Removes itself on the first frame, so it never acts in play.
		/// </summary>
		void Start()
		{
			//Destroying this component as we don't need it in the final game, to prevent the mesh from overwritting
			Destroy(this);
		}
	}
}
