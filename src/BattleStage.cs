using System;
using UnityEngine;

/// <summary>
/// The battlefield's background layers (MotherBrain.currentStage); the final fight turns them all on.
/// </summary>
[Serializable]
public class BattleStage : MonoBehaviour
{
	public Renderer[] layerConfig;
}
