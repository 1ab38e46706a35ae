using System;

namespace data{
	/// <summary>
	/// The collision shape of an airplane or creature model.
	/// </summary>
	public class ShapeData{
	}
}
