/*
 * Runs a scale operation on ScaleData and returns ScaleData.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
	[ComVisible(false)]
	public interface IScaleWeight
	{
		ScaleData ScaleExecute(ScaleData scaleData);
	}
}
