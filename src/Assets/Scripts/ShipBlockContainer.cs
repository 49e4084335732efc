/*
 * Wraps a list of ShipBlock items, which starts empty, not null.
 */
using System.Collections.Generic;

public class ShipBlockContainer {
	public List<ShipBlock> Blocks=new List<ShipBlock>();
}
