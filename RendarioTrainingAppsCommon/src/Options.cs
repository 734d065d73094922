/*
 * Keeps the player's display options, active language and active user in memory and persists them
 * to a binary file. Assigning any of the three properties rewrites the whole file at once through
 * Save. Load resets everything to defaults, then replaces each value from the file, and falls back
 * to defaults if anything fails. Save and Load must use the same field order: three booleans, the
 * board size as an int, then language and user as strings, with null stored as an empty string.
 */
using System.Windows.Forms;
using System.Resources;
using System.IO; 
using Rendario.Utility; 
using Rendario.Controls; 

namespace Rendario.TrainingApps.Common
{
  public class Options
  {
    // имя файла настроек
    private string filename;
    // настройки отображения
    private PlayerOptions playerOptions;
    // активный язык
    private string activeLanguage;
    // активный пользователь
    private string activeUser;

    /// <summary>
    /// Only assigning a new object triggers Save; changing fields on the returned instance leaves
    /// the file unchanged until the next Save.
    /// </summary>
    public PlayerOptions PlayerOptions
    {
      get { return playerOptions; }
      set { playerOptions = value; Save(); }
    }

    public string ActiveLanguage
    {
      get { return activeLanguage; }
      set { activeLanguage = value; Save(); }
    }

    public string ActiveUser
    {
      get { return activeUser; }
      set { activeUser = value; Save(); }
    }

    public Options(string filename)
    {
      // The file is not touched here; values stay at their defaults until Load is called.
      this.filename = filename;
      SetDefaults();
    }

    public void SetDefaults()
    {
      playerOptions = PlayerOptions.Default;
      // устанавливаем активный язык по умолчанию,
      // так как язык интерфейса установлен самой программой
      activeLanguage = null;
      // устанавливаем активного пользователя по умолчанию
      activeUser = null;
    }

    public void Save()
    {
      FileStream fs = null;
      BinaryWriter writer = null;
      try
      {
        // FileMode.Create truncates an existing file, so the file is rewritten from its start on
        // every save.
        fs = new FileStream(filename, FileMode.Create);
        writer= new BinaryWriter(fs);
        writer.Write(this.playerOptions.InvertBoard);
        writer.Write(this.playerOptions.ShowHighlighted); 
        writer.Write(this.playerOptions.ShowWindowHeader); 
        writer.Write((int)this.playerOptions.BoardSize); 
        // BinaryWriter cannot write a null string, so null is written as empty and Load turns an
        // empty string back into null.
        if (this.activeLanguage == null)
          writer.Write(string.Empty);
        else
          writer.Write(this.activeLanguage);
        if (this.activeUser == null)
          writer.Write(string.Empty);
        else
          writer.Write(this.activeUser);
      }
      finally
      {
        // Closing the writer also closes the stream under it. Exceptions from the writes are not
        // caught here and reach the caller, including the property setters.
        if (writer != null)
          writer.Close();
      }
    }
    
    public void Load()
    {
      // Defaults are set first so that a missing file leaves every value at its default rather
      // than at an earlier state.
      SetDefaults();
      if (!File.Exists(filename))
        return;
      FileStream fs = null;
      BinaryReader reader = null;
      try
      {
        fs = new FileStream(filename, FileMode.Open);
        reader = new BinaryReader(fs);
        // A file shorter than this layout throws at the first missing value, and the catch then
        // discards any fields already read by calling SetDefaults.
        this.playerOptions.InvertBoard = reader.ReadBoolean();
        this.playerOptions.ShowHighlighted = reader.ReadBoolean();
        this.playerOptions.ShowWindowHeader = reader.ReadBoolean();
        this.playerOptions.BoardSize = (BoardSize)reader.ReadInt32();
        this.activeLanguage = reader.ReadString();
        if (this.activeLanguage.Length == 0)
          this.activeLanguage = null;
        this.activeUser = reader.ReadString();
        if (this.activeUser.Length == 0)
          this.activeUser = null;
      }
      catch
      {
        // если произошла ошибка - устанавливаем значения по умолчанию
        SetDefaults();
      }
      finally
      {
        if (reader != null)
          reader.Close();
      }
    }
  }
  
  public class PlayerOptions
  {
    // устанавливаем значение опций по умолчанию 
    public static PlayerOptions Default
    {
      get
      {
        PlayerOptions options = new PlayerOptions();
        options.InvertBoard = true;
        options.ShowHighlighted = false;
        options.BoardSize = BoardSize.Medium;
        options.ShowWindowHeader = true;
        return options;
      }
  	}
    
    public bool InvertBoard;
    
    public bool ShowHighlighted;
    
    public BoardSize BoardSize;
    
    public bool ShowWindowHeader;
  }
}
