// Stand-in for the Anti-Cheat Toolkit's ObscuredInt: it keeps the plain value, with no encoding.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        int value;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt { value = value };
        public static implicit operator int(ObscuredInt value) => value.value;
        public override string ToString() => value.ToString();
    }
}
