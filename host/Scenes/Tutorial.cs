// Scene "Tutorial": empty for now (the tutorial issue builds it); only the overlay canvas.
static class TutorialScene
{
    public static void Build()
    {
        B.Canvas("CanvasOverlay");
    }
}
