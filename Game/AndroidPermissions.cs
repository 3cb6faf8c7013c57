/*
 * Runs the Android storage-permission flow: it checks whether both external-storage permissions
 * are granted, requests them, and shows localized dialogs that explain the need or announce that
 * the app will close. RequestPermissionExplanation is the entry point. Its dialog callback calls
 * OnRequestPermissions, and the asynchronous result then does one of three things: sets
 * permissionGranted, shows the explanation again with attempt 1 while Android still offers a
 * rationale, or shows the denied dialog, whose callbacks quit the app. All state is static and
 * shared, and permissionGranted is the flag other code polls to learn that the flow succeeded.
 * Dialog text follows Application.systemLanguage, with English for any language not listed.
 */
using System;
using System.Linq;


using DeadMosquito.AndroidGoodies;
using UnityEngine;

public class AndroidPermissions
{
    static Action onPermissionGranted = null;
    static Action onPermissionDenied = null;
    static Action onPermissionSettings = null;
    static Action onPermissionDismiss = null;
    static Func<string, bool> onPermissionAlreadyGranted;
    /// <summary>
    /// Written only by OnRequestPermissions. It is set at once from permissionAlreadyGranted, then
    /// overwritten when the asynchronous request result arrives. It stays false until a result with
    /// no denied entry comes back, and the startup coroutine in Permissions waits on it frame by
    /// frame.
    /// </summary>
    public static bool permissionGranted { get; private set; }

    #region Localization
    /// <summary>
    /// An attempt of 0 gives the first-request title, and any other value, such as the 1 passed
    /// after a denial, gives the follow-up title. A language outside the five listed cases falls to
    /// the English default.
    /// </summary>
    static string
      Localization_DevicePermissionTitle(int inAttempt = 0)
    {
        var title = string.Empty;
        if (inAttempt == 0)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    title = "Permission nécessaire";
                    break;
                case SystemLanguage.German:
                    title = "Erlaubnis Erforderlich";
                    break;
                case SystemLanguage.Spanish:
                    title = "Se requiere Permiso";
                    break;
                case SystemLanguage.Portuguese:
                    title = "Permissão Necessária";
                    break;
                case SystemLanguage.Russian:
                    title = "Требуется разрешение";
                    break;
                default:
                    title = "Permission Required";
                    break;
            }
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    title = "Permission manquante";
                    break;
                case SystemLanguage.German:
                    title = "Fehlende Erlaubnis";
                    break;
                case SystemLanguage.Spanish:
                    title = "Sin Permiso";
                    break;
                case SystemLanguage.Portuguese:
                    title = "Ausência de Permissão";
                    break;
                case SystemLanguage.Russian:
                    title = "Otsutstviye razresheniya";
                    break;
                default:
                    title = "Missing Permission";
                    break;
            }
        }
        return title;
    }
    /// <summary>
    /// Pairs with the title method: attempt 0 gives the first-request text, and any other attempt
    /// gives the follow-up wording. Unlisted system languages get English.
    /// </summary>
    static string
      Localization_DevicePermissionBody(int inAttempt = 0)
    {
        var text = string.Empty;
        if (inAttempt == 0)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    text = "Animal Jam - Play Wild! a besoin d'accéder à la mémoire de l'appareil.";
                    break;
                case SystemLanguage.German:
                    text = "Um Animal Jam zu spielen  - Play Wild ! Benötigt Zugriff auf den Gerätespeicher.";
                    break;
                case SystemLanguage.Spanish:
                    text = "Para jugar, Animal Jam - Play Wild! se necesita acceso al almacenamiento del dispositivo.";
                    break;
                case SystemLanguage.Portuguese:
                    text = "Para que possa jogar, o Animal Jam - Play Wild! é preciso ter acesso ao sistema de armazenamento de seu aparelho.";
                    break;
                case SystemLanguage.Russian:
                    text = "Чтобы играть, Animal Jam - Play Wild! Необходим доступ к хранилищу устройства.";
                    break;
                default:
                    text = "In order to play, Animal Jam - Play Wild! needs access to the device storage.";
                    break;
            }
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    text = "Animal Jam - Play Wild! a besoin d'accéder à la mémoire externe de l'appareil.";
                    break;
                case SystemLanguage.German:
                    text = "Animal Jam - Play WIld! Muss auf die externe Speicherung zugreifen, um zu funktionieren.";
                    break;
                case SystemLanguage.Spanish:
                    text = "Animal Jam - Play Wild! Necesita acceder al almacenamiento externo para poder funcionar.";
                    break;
                case SystemLanguage.Portuguese:
                    text = "O Animal Jam - Play Wild! necessita acesso à memória externa de seu aparelho.";
                    break;
                case SystemLanguage.Russian:
                    text = "Animal Jam - Играть в Wild! Для работы необходимо получить доступ к внешнему хранилищу.";
                    break;
                default:
                    text = "Animal Jam - Play Wild! needs to access the external storage in order to work.";
                    break;
            }
        }
        return text;
    }
    static string
      Localization_Ok()
    {
        var text = string.Empty;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                text = "OK";
                break;
            case SystemLanguage.German:
                text = "OK";
                break;
            case SystemLanguage.Spanish:
                text = "OK";
                break;
            case SystemLanguage.Portuguese:
                text = "OK";
                break;
            case SystemLanguage.Russian:
                text = "OK";
                break;
            default:
                text = "OK";
                break;
        }
        return text;
    }

    /// <summary>
    /// Label for the only button of the denied dialog, chosen by system language with English as
    /// the fallback.
    /// </summary>
    static string
      Localization_Dismiss()
    {
        var text = string.Empty;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                text = "REJETER";
                break;
            case SystemLanguage.German:
                text = "ABWEISEN";
                break;
            case SystemLanguage.Spanish:
                text = "RECHAZAR";
                break;
            case SystemLanguage.Portuguese:
                text = "REJEITAR";
                break;
            case SystemLanguage.Russian:
                text = "отклонять";
                break;
            default:
                text = "DISMISS";
                break;
        }
        return text;
    }

    static string
      Localization_Settings()
    {
        var text = string.Empty;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                text = "PARAMÈTRES";
                break;
            case SystemLanguage.German:
                text = "EINSTELLUNGEN";
                break;
            case SystemLanguage.Spanish:
                text = "CONFIGURACIÓN";
                break;
            case SystemLanguage.Portuguese:
                text = "CONFIGURAÇÕES";
                break;
            case SystemLanguage.Russian:
                text = "настройки";
                break;
            default:
                text = "SETTINGS";
                break;
        }
        return text;
    }

    /// <summary>
    /// Title of the dialog that DeniedPermission shows when Android reports no rationale for a
    /// denied permission.
    /// </summary>
    static string
      Localization_PermissionDeniedTitle()
    {
        var text = string.Empty;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                text = "Permission refusée";
                break;
            case SystemLanguage.German:
                text = "Erlaubnis Verweigert";
                break;
            case SystemLanguage.Spanish:
                text = "Permiso Denegado";
                break;
            case SystemLanguage.Portuguese:
                text = "Permissão Recusada";
                break;
            case SystemLanguage.Russian:
                text = "Доступ запрещен";
                break;
            default:
                text = "Permissions Denied";
                break;
        }
        return text;
    }

    static string Localization_PermissionDeniedBody()
    {
        var text = string.Empty;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                text = "Animal Jam - Play Wild! a besoin d'accéder la mémoire externe de l'appareil pour lire certains fichiers du jeu. Pour jouer, autorisez l'accès à la mémoire dans les paramètres de l'application Animal Jam - Play Wild!";
                break;
            case SystemLanguage.German:
                text = "Animal Jam - Play Wild! Benötigt Gerätespeichergenehmigung, damit es auf kritische Spieldateien zugreifen kann. Um zu spielen, gehe in Einstellungen und aktiviere Speicherberechtigungen für Animal Jam - Play Wild!.";
                break;
            case SystemLanguage.Spanish:
                text = "Animal Jam - Play Wild! Necesita permiso al almacenamiento del dispositivo para poder acceder a los archivos críticos del juego. Para poder jugar, entra a la configuración y habilita los permisos de almacenamiento para Animal Jam - Play Wild!";
                break;
            case SystemLanguage.Portuguese:
                text = "O Animal Jam - Play Wild! necessita acesso ao sistema de armazenamento de seu aparelho para que ele possa acessar arquivos críticos do jogo. Para jogar, acesse as configurações  de seu aparelho e habilite permissões de armazenamento para o Animal Jam - Play Wild!.";
                break;
            case SystemLanguage.Russian:
                text = "Animal Jam - Играть в Wild! Требуется разрешение на хранение устройства, чтобы он мог обращаться к критическим файлам игры. Чтобы играть, перейдите в настройки и включите разрешения на доступ к Animal Jam - Play Wild !.";
                break;
            default:
                text = "Animal Jam - Play Wild! needs device storage permission so it can access critical game files. In order to play, go into settings and enable storage permissions for Animal Jam - Play Wild!.";
                break;
        }
        return text;
    }
    #endregion


    /// <summary>
    /// Shows the explanation dialog for the given attempt. Of the two callbacks, only the second
    /// does work: it calls OnRequestPermissions with inShowPermissionDialog true. That lets a later
    /// denial that still carries a rationale come back here with attempt 1, so the
    /// explain-then-request cycle can repeat until the permissions are granted or Android stops
    /// offering a rationale.
    /// </summary>
    public static void RequestPermissionExplanation(int inAttempt = 0)
    {
        AGAlertDialog.ShowMessageDialog(Localization_DevicePermissionTitle(inAttempt),
          Localization_DevicePermissionBody(inAttempt),
          Localization_Ok(),
          () =>
          {
          },
          () => { OnRequestPermissions(inShowPermissionDialog: true, inDismiss: true); },
          AGDialogTheme.Default);
    }

    /// <summary>
    /// Dead end of the flow: both dialog callbacks call Quit, so however this dialog closes, the
    /// application exits.
    /// </summary>
    static void DeniedPermission()
    {
        AGAlertDialog.ShowMessageDialog(Localization_PermissionDeniedTitle(),
          Localization_PermissionDeniedBody(),
          Localization_Dismiss(),
          () => { Quit(inDismiss: false); },
          () => { Quit(inDismiss: true); },
          AGDialogTheme.Default);
    }

    /// <summary>
    /// Opens the Android application-settings screen through its standard intent action string,
    /// where the user can grant storage access by hand.
    /// </summary>
    static void OpenSettingsScreen()
    {
        AGSettings.OpenSettingsScreen("android.settings.APPLICATION_SETTINGS");
    }

    /// <summary>
    /// Quits the application whatever inDismiss holds.
    /// </summary>
    static void Quit(bool inDismiss = false)
    {
        if (inDismiss)
        {
        }
        Application.Quit();
    }

    /// <summary>
    /// Returns a new array on each read listing the read and write external-storage permissions.
    /// Both the grant check and the request use this list, so they always cover the same
    /// permissions.
    /// </summary>
    static string[] getPermissionList
    {
        get
        {
            var permissionList = new string[]
            {
              "android.permission.READ_EXTERNAL_STORAGE",
              "android.permission.WRITE_EXTERNAL_STORAGE"
            };
            return permissionList;
        }
    }

    /// <summary>
    /// True only when no entry of the permission list reports not granted. The Where keeps the
    /// missing ones. For example, if read is granted and write is not, the array holds one entry
    /// and the result is false.
    /// </summary>
    public static bool permissionAlreadyGranted
    {
        get
        {
            var permissionList = getPermissionList;
            var alreadyGrantedList = permissionList.ToList().Where(x => !AGPermissions.IsPermissionGranted(x)).ToArray();
            return alreadyGrantedList.Length == 0;
        }
    }
    /// <summary>
    /// Requests the storage permissions unless they are already held. The Android answer arrives
    /// later in a callback, so the caller cannot read the outcome on return and must watch
    /// permissionGranted instead.
    /// </summary>
    public static void OnRequestPermissions(bool inShowPermissionDialog = false, bool inDismiss = false)
    {
        if (inDismiss)
        {
        }

        var permissionList = getPermissionList;
        // Refreshes the flag before deciding, so a grant the user made earlier, for example from
        // the settings screen, ends the flow here without prompting.
        permissionGranted = permissionAlreadyGranted;

        if (permissionGranted)
        {
            // Already granted
            Debug.Log("User already granted all these permissions: " + string.Join(",", permissionList));
        }
        else
        {
            // The callback runs after the system prompt closes. Until then permissionGranted keeps
            // the false value set just above.
            AGPermissions.RequestPermissions(permissionList, results =>
            {
                var allPermissionsGranted = true;
                foreach (var request in results)
                {
                    Debug.Log(
                      $"Permission [{request.Permission}] is [{request.Status}], should show explanation?: {request.ShouldShowRequestPermissionRationale}");
                    // A denial with a rationale means Android will still prompt, so the
                    // explanation is shown again when the caller asked for dialogs. A denial
                    // without one leads to the denied dialog, which quits the app.
                    if (request.Status == AGPermissions.PermissionStatus.Denied)
                    {
                        if (request.ShouldShowRequestPermissionRationale)
                        {
                            if (inShowPermissionDialog)
                                RequestPermissionExplanation(1);
                        }
                        else
                        {
                            DeniedPermission();
                        }
                        allPermissionsGranted = false;
                        // Stops at the first denied permission, so one result set triggers at most
                        // one dialog, even when both permissions were refused.
                        break;
                    }
                }

                // Becomes true only when the loop found no denied entry. That releases the wait
                // loop in the startup coroutine.
                permissionGranted = allPermissionsGranted;
            });
        }
    }
}
