// Stand-in for Digital Ruby's LightningBoltScript (DigitalRuby.LightningBolt): a component holding the objects the
// bolt runs between. Nothing is drawn.
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
	public class LightningBoltScript : MonoBehaviour
	{
		public GameObject StartObject;

		public GameObject EndObject;
	}
}
