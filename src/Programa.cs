/*
 * Opens the game in a Chromium-based browser window. Main picks the address, asks Buscar for a
 * browser executable, creates a per-user profile folder and starts that browser with app-mode
 * flags. If no browser is found or the start throws, it shows a message box and ends. Buscar tries
 * Edge before Chrome, looking first in the registry and then in the usual install folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

// Iniciador minimo de PRILEVIK: abre el navegador con la URL del juego en modo
// ventana propia (--app=).

static class Programa
{
    // El pc=1 identifica esta estacion.
    const string DIRECCION = "https://juegos.example/juego-nuevo/?pc=1";

    // Para probar en local (puerto 8800). Se usa con --local.
    const string DIRECCION_LOCAL = "http://localhost:8800/?pc=1";

    [STAThread]
    static void Main(string[] args)
    {
        string direccion = DIRECCION;
        // Any "--local" argument switches to the local address; every other argument is ignored.
        foreach (string a in args)
        {
            if (a == "--local") direccion = DIRECCION_LOCAL;
        }

        string navegador = Buscar();
        if (navegador == null)
        {
            MessageBox.Show(
                "Para jugar PRILEVIK hace falta Microsoft Edge o Google Chrome.",
                "PRILEVIK", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // Perfil propio en la carpeta del usuario, asi anda en una PC sin permisos de admin.
        string perfil = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "PRILEVIK-Nuevo", "navegador");
        // CreateDirectory does nothing when the folder already exists, so repeat launches reuse
        // the same profile.
        Directory.CreateDirectory(perfil);

        // The address and profile path are quoted so spaces in the user's folder path stay in one
        // argument.
        string parametros =
            "--app=\"" + direccion + "\" " +
            "--user-data-dir=\"" + perfil + "\" " +
            "--window-size=1366,800 " +
            "--no-first-run --no-default-browser-check --disable-sync " +
            "--disable-features=Translate,msEdgeSidebarV2,msHubApps " +
            "--hide-crash-restore-bubble";

        try
        {
            ProcessStartInfo inicio = new ProcessStartInfo(navegador, parametros);
            inicio.UseShellExecute = false;
            // Process.Start does not wait for the browser, so Main returns right after launching
            // it.
            Process.Start(inicio);
        }
        catch (Exception e)
        {
            MessageBox.Show(
                "No se pudo abrir el juego: " + e.Message,
                "PRILEVIK", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    static string Buscar()
    {
        string[] ejecutables = { "msedge.exe", "chrome.exe" };
        foreach (string ejecutable in ejecutables)
        {
            // For each executable the machine-wide hive is checked before the current user's.
            foreach (RegistryKey baseReg in new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey clave = baseReg.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + ejecutable))
                {
                    // A missing key or a default value that is not a string both give null.
                    string ruta = clave == null ? null : clave.GetValue("") as string;
                    if (!string.IsNullOrEmpty(ruta) && File.Exists(ruta)) return ruta;
                }
            }

            // Rutas habituales de instalacion, como respaldo.
            string[] carpetas =
            {
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
            };
            foreach (string carpeta in carpetas)
            {
                // The folder fallback runs inside the per-executable loop, so Edge found only
                // under Program Files still wins over Chrome registered in App Paths.
                string candidato = ejecutable == "msedge.exe"
                    ? Path.Combine(carpeta, @"Microsoft\Edge\Application\msedge.exe")
                    : Path.Combine(carpeta, @"Google\Chrome\Application\chrome.exe");
                if (File.Exists(candidato)) return candidato;
            }
        }
        // Null tells Main to show the missing-browser message.
        return null;
    }
}
