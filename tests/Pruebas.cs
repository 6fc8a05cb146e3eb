using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// Each test runs the built Programa.exe under mono, as a user does, with its own HOME and
// machine registry, and recording stand-in browsers registered where the case needs them.
public class Pruebas
{
    readonly string home = Carpeta(), registro = Carpeta();

    string Usuario { get { return Path.Combine(home, ".mono/registry/CurrentUser"); } }
    string Maquina { get { return Path.Combine(registro, "LocalMachine"); } }

    static string Carpeta()
    {
        string carpeta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(carpeta);
        return carpeta;
    }

    // Writes a stand-in browser that records its arguments in <its path>.args, and registers it
    // for ejecutable under the hive folder colmena; modo "-x" leaves it a file that can't be run.
    string Registrar(string colmena, string ejecutable, string modo = "+x")
    {
        string ruta = Path.Combine(home, Path.GetRandomFileName());
        File.WriteAllText(ruta, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"\n");
        Process.Start("chmod", modo + " " + ruta).WaitForExit();
        string clave = Path.Combine(colmena, "software/microsoft/windows/currentversion/app paths/" + ejecutable);
        Directory.CreateDirectory(clave);
        File.WriteAllText(Path.Combine(clave, "values.xml"),
            "<values><value name=\"\" type=\"string\">" + ruta + "</value></values>");
        return ruta;
    }

    Process Lanzar(params string[] args)
    {
        ProcessStartInfo inicio = new ProcessStartInfo("mono", "Programa.exe " + string.Join(" ", args));
        inicio.UseShellExecute = false;
        inicio.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        inicio.EnvironmentVariables["HOME"] = home;
        inicio.EnvironmentVariables["MONO_REGISTRY_PATH"] = registro;
        inicio.EnvironmentVariables.Remove("XDG_DATA_HOME");
        return Process.Start(inicio);
    }

    // Runs the launcher to its end and returns the arguments that the stand-in at navegador got.
    string[] Jugar(string navegador, params string[] args)
    {
        Termina(Lanzar(args));
        for (int i = 0; i < 200 && !File.Exists(navegador + ".args"); i++) Thread.Sleep(100);
        string[] recibido = File.ReadAllLines(navegador + ".args");
        File.Delete(navegador + ".args");
        return recibido;
    }

    [Fact]
    public void IniciaElJuego()
    {
        string perfil = Path.Combine(home, ".local/share/PRILEVIK-Nuevo/navegador");
        Assert.Equal(new[] {
            "--app=https://juegos.example/juego-nuevo/?pc=1", "--user-data-dir=" + perfil,
            "--window-size=1366,800", "--no-first-run", "--no-default-browser-check", "--disable-sync",
            "--disable-features=Translate,msEdgeSidebarV2,msHubApps", "--hide-crash-restore-bubble" },
            Jugar(Registrar(Usuario, "chrome.exe")));
        Assert.True(Directory.Exists(perfil));
    }

    [Fact]
    public void IniciaElJuegoLocal()
    {
        Assert.Equal("--app=http://localhost:8800/?pc=1",
            Jugar(Registrar(Usuario, "chrome.exe"), "--local", "--otro")[0]);
    }

    [Fact]
    public void BuscaElNavegador()
    {
        // Edge before Chrome.
        string edge = Registrar(Usuario, "msedge.exe"), chrome = Registrar(Maquina, "chrome.exe");
        Jugar(edge);
        Assert.False(File.Exists(chrome + ".args"));
        // The machine's entry before the user's.
        string edgeMaquina = Registrar(Maquina, "msedge.exe");
        Jugar(edgeMaquina);
        Assert.False(File.Exists(edge + ".args"));
        // Entries whose file no longer exists are skipped.
        File.Delete(edge);
        File.Delete(edgeMaquina);
        Jugar(chrome);
    }

    [Fact]
    public void AvisaSinNavegador()
    {
        Avisa(Lanzar());
        Assert.False(Directory.Exists(Path.Combine(home, ".local/share/PRILEVIK-Nuevo")));
    }

    [Fact]
    public void AvisaSiNoSePuedeAbrir()
    {
        Registrar(Usuario, "chrome.exe", "-x");
        Avisa(Lanzar());
    }

    // Waits for the message box with the launcher's caption, checks that the launcher is still
    // running, closes the box and checks that the launcher then ends.
    static void Avisa(Process lanzador)
    {
        string ventana = "";
        for (int i = 0; i < 200 && ventana == ""; i++)
        {
            Thread.Sleep(100);
            ProcessStartInfo busca = new ProcessStartInfo("xdotool", "search --name PRILEVIK");
            busca.UseShellExecute = false;
            busca.RedirectStandardOutput = true;
            ventana = Process.Start(busca).StandardOutput.ReadToEnd().Trim();
        }
        Assert.NotEqual("", ventana);
        Assert.False(lanzador.HasExited);
        Process.Start("xdotool", "key --window " + ventana + " Return").WaitForExit();
        Termina(lanzador);
    }

    // Checks that the launcher ends; one that doesn't is ended by its id, so it leaves no window.
    static void Termina(Process lanzador)
    {
        bool termina = lanzador.WaitForExit(20000);
        if (!termina) lanzador.Kill();
        Assert.True(termina);
    }
}
