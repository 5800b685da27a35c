/*
 * Holds the stage rows of one group in a list that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageDataGroup 
{

	public List<StageData> list = new List<StageData>();
}
