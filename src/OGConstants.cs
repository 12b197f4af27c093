public enum AnchorX {
    None,
    Center,
    Left,
    Right
}
public enum AnchorY {
    None,
    Center,
    Top,
    Bottom
}
