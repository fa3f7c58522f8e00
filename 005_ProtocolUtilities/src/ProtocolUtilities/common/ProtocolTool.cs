/*
 * Declares how step types and values are fed into a protocol tool such as BS8521Parser.
 */
namespace ProtocolUtilities.common
{
	public interface ProtocolTool
	{
		void DefineType(int step, int subStep, int type);

		void Add(int step, int subStep, string value);
	}
}
