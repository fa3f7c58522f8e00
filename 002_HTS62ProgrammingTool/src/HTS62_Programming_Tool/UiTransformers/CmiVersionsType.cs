/*
 * Static holder for one named integer constant, which is compiled into each caller as a literal.
 */
namespace HTS62_Programming_Tool.UiTransformers {
    static class CmiVersionsType {
        public const int CmiVersion38 = 38;
    }
}
