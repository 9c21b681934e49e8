// The compiler's part: dotnet run --project example -- TARGET MAP.json PALETTE.png FRAME.png...
using System.Drawing;
using Assets.Scripts;
using Assets.Scripts.Compiler;
using Assets.Scripts.Export.GameImage;
using Assets.Scripts.Export.GameMap;
using Scorpion.Entities;
using Scorpion.Import.Tiled;

try
{
    Manager.Compiler = Enum.Parse<Compilers>(args[0]);
    Manager.Instance.ProjectBase.XFillSize = 22;
    Manager.Instance.ProjectBase.YFillSize = 16;
    Compiler_Base compiler = Manager.Compiler == Compilers.megadrive ? new Compiler_MegaDrive() : Manager.Compiler == Compilers.neogeo ? new Compiler_NeoGeo() : new Compiler_Amiga();

    var container = new MapContainer { ID = Path.GetFileNameWithoutExtension(args[1]), Data = TiledMap.Load(args[1]) };
    var png = Functions_Drawing.LoadPng(args[2]);
    var palette = Enumerable.Range(0, png.Width * png.Height).Select(i => png.GetPixel(i % png.Width, i / png.Width)).Select(p => Color.FromArgb(p.R, p.G, p.B)).ToList();

    foreach (var path in args.Skip(3))
    {
        var frames = new AnimationStripContainer { ID = "frames", Folder = Path.GetDirectoryName(Path.GetFullPath(path)) + "/" };
        GameImage.Import(palette, 0, new Frame { FileName = Path.GetFileName(path) }, frames, GraphicModes.BP4);
    }
    var imageBank = GameImage.ExportAll(compiler, true);

    if (compiler is Compiler_MegaDrive megaDrive)
    {
        megaDrive.imageBank = imageBank;
        new GameMapMegaDrive(megaDrive) { Container = container, CustomPalette = palette }.Export();
    }
    else if (compiler is Compiler_NeoGeo neoGeo)
    {
        new GameMapNeoGeo(neoGeo) { Container = container, CustomPalette = palette }.Export();
    }

    foreach (var bank in compiler.Cartridge.Banks)
    {
        Console.WriteLine("{0} {1} {2} bytes {3} {4}", bank.Name, bank.ID, bank.OutBytes.Length, bank.CrunchMode, bank.Comment);
    }
    Console.Write(compiler.Log);
    return 0;
}
catch (SimpleException e)
{
    Console.Error.WriteLine("Error: " + e.Message);
    return 1;
}
