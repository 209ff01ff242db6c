/*
 * Empty class with only a parameterless constructor and no fields.
 */
namespace M4NetCommon {
	public class CC_NONE {


		public CC_NONE(){}
	}
}
