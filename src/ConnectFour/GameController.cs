/*
 * A MonoBehaviour holding only a public row count, six by default.
 */
using UnityEngine;

namespace ConnectFour {

	public class GameController : MonoBehaviour {

		public int numRows = 6;
	}
}
