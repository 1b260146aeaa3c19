/*
 * Holds the program's user-interface strings in five languages and returns the one for the chosen
 * language by key. initialContent adds each entry as a key to the static labelName list and adds
 * its translations to five per-instance lists at the same index, so one index ties a key to all
 * its texts. The language comes from an ID stored through PublicLibrary. When no ID is stored, it
 * comes from the Windows default language ID, which is then written back. selectLanguage points
 * the static content_current at the matching list. The ReadString overloads search labelName from
 * the start and return the text at the first matching index in content_current. Because labelName
 * and content_current are static, all instances share them, and the last selection made by any
 * instance decides what every lookup returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PrilaNor._0
{
    /// <summary>
    /// Every lookup relies on the lists staying aligned: labelName[i] and the i-th entry of each
    /// content list belong to one entry. The instance lists are filled only by initialContent, and
    /// the parameterless constructor does not call it. For a lookup to return text, initialContent
    /// must already have run on the instance whose list content_current refers to.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Static reference to one of the five lists of whichever instance last ran selectLanguage
        /// or scanLanguage. It is not a copy, so entries added to that list later are seen through
        /// it. A language switch in any instance changes the text that every instance returns.
        /// </summary>
        private static List<string> content_current;
        /// <summary>
        /// Per-instance lists, one per language, each holding one text per key in the order
        /// initialContent adds them. They start empty and grow only through initialContent.
        /// </summary>
        private List<string> content_eng = new List<string>();
        private List<string> content_tw = new List<string>();
        private List<string> content_cn = new List<string>();
        private List<string> content_jp = new List<string>();
        /// <summary>
        /// Like the other four lists, this one must end with exactly as many entries as
        /// initialContent added to labelName in the same call; otherwise every later index points
        /// at the wrong text.
        /// </summary>
        private List<string> content_ru = new List<string>();
        /// <summary>
        /// Static key list shared by all instances. Each initialContent call appends its full set
        /// of keys again. Lookups stop at the first match, so keys from a later call, which sit
        /// after the first set, are never reached by a key search.
        /// </summary>
        private static List<string> labelName = new List<string>();
        /// <summary>
        /// Language ID from 0 to 4, in the order of the constructor's list. selectLanguage resets
        /// any other value to 0, so after construction or a successful changeLanguage the field is
        /// in that range. As a public field, though, it can still be written directly.
        /// </summary>
        public int language;

        // Constructor
        public Language()
        {
            // Reads the stored ID. A value of -1 means none was stored, which sends control to
            // detection from the system setting instead.
            int foundID = PublicLibrary.GetLanguageID();
            //   0: 預設英文
            //   1: 繁體中文
            //   2: 簡體中文
            //   3: 日文
            //   4: 俄文
            //  -1: 沒找到
            if (foundID == -1)
            {
                // First-run path: the ID comes from the Windows default language, and
                // changeLanguage then writes it so the next construction takes the stored-ID
                // branch. If the write fails, the false result is not checked here. language and
                // content_current already hold the detected choice, so this instance still uses
                // it.
                scanLanguage(); // Set language ID && each label's content
                this.changeLanguage(this.language); // save language ID
            }
            else
            {
                // Any stored value other than -1 is accepted here, and selectLanguage below turns
                // an unknown one into English. Example: a stored 7 gives language 0 for this run,
                // while the stored 7 stays as it is because nothing writes it back.
                this.language = foundID;
                selectLanguage();
            }


        }

        // Constructor for a caller that knows the ID (the decryptor): fills the texts and selects
        // the list, without reading or writing the stored ID.
        public Language(int ID)
        {
            // The ID is set before the two calls because selectLanguage switches on this field and
            // changes an ID outside 0 to 4 into 0.
            this.language = ID;
            // Appends this instance's texts, plus another copy of the keys to the static
            // labelName. This must come before selectLanguage points lookups at this instance,
            // since the content lists are empty until then.
            initialContent();
            // Points the shared content_current at this instance's list, so lookups from every
            // instance now read this instance's texts.
            selectLanguage();
        }

        // Language content switch function
        public void selectLanguage()
        {
            // Chooses the list by assignment only; nothing is copied or loaded. The chosen list
            // must already be filled for lookups to return text.
            switch (this.language)
            {
                // Case 0 and the default branch give the same list, so English serves both as a
                // real choice and as the fallback.
                case 0: //default English
                    content_current = content_eng;
                    break;
                case 1:  //Traditional Chinese
                    content_current = content_tw;
                    break;
                case 2: //Simple Chinese
                    content_current = content_cn;
                    break;
                case 3: //Japanese
                    content_current = content_jp;
                    break;
                case 4: //Russian
                    content_current = content_ru;
                    break;
                // Any ID outside 0 to 4, negatives included, falls to English and rewrites
                // language to 0. This keeps the field in the range the other cases use.
                default:
                    content_current = content_eng;
                    this.language = 0;
                    break;
            }
        }

        /// <summary>
        /// Stores the new ID first and changes the in-memory language only when
        /// PublicLibrary.SetLanguageID reports success; on false, language and content_current stay
        /// as they were. ID is not range-checked. Example: changeLanguage(9) with a successful
        /// store leaves 9 stored, while selectLanguage sets language to 0 and English for this run.
        /// A later parameterless construction reads 9 and again gets English.
        /// </summary>
        public bool changeLanguage(int ID)
        {
            if (PublicLibrary.SetLanguageID(ID) == true)
            {
                // Set before selectLanguage because selectLanguage switches on this field.
                this.language = ID;
                this.selectLanguage();
                return true;
            }
            else
                return false;
        }

        
        #region define the language
        /// <summary>
        /// Windows API returning the system default language ID, a 16-bit value. Its low 10 bits
        /// are the primary language and its upper 6 bits are the sublanguage.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLangID();

        /// <summary>
        /// Sets language and content_current from the system setting without storing anything. The
        /// constructor follows it with changeLanguage to store the result.
        /// </summary>
        private void scanLanguage()
        {
            // Masks to the 16 bits of the language ID so that only the ID itself is compared
            // below.
            int languageID=GetSystemDefaultLangID() & 0xFFFF;
            // Both Chinese IDs share primary language 4 and keep the whole ID; every other keeps
            // only its primary language (1041 becomes 17), and one with no case falls to English.
            if (languageID != 1028 && languageID != 2052)
            {
                // Keeping the low 10 bits drops the sublanguage. Example: 1033 (English, United
                // States) is 0x0409, and 0x0409 & 0x3ff = 9, the English case; 1049 (Russian)
                // gives 25. A Chinese ID other than 1028 or 2052, such as 3076 (0x0C04), becomes 4
                // here.
                languageID &= 0x3ff;
            }
            // Each case sets the ID and the list together, so the two always agree when this
            // method returns.
            switch  (languageID)
            {
              
               //default English
                case 9:
                    // English covers every English variant, since all of them mask to 9.
                    this.language = 0;
                    content_current = content_eng;
                    break;
                

                //Traditional Chinese
                case 1028:
                    // Only the exact ID 1028 reaches this case, because 1028 skipped the mask
                    // above; its masked value, 4, would not match.
                    this.language = 1;
                    content_current = content_tw;
                    break;


                //Simple Chinese
                case 2052:
                    // Likewise only the exact 2052 gets here; Chinese IDs with other sublanguages
                    // do not.
                    this.language = 2;
                    content_current = content_cn;
                    break;


                //Japanese
                case 17:
                    // 17 is 0x11, the primary language part of Japanese IDs such as 1041.
                    this.language = 3;
                    content_current = content_jp;
                    break;
                //Russian
                case 25:
                    // 25 is 0x19, the primary language part of Russian IDs such as 1049, so every
                    // Russian variant lands here.
                    this.language = 4;
                    content_current = content_ru;
                    break;
                // Reached by every primary language without a case, and by Chinese sublanguages
                // other than 1028 and 2052 after masking.
                default:
                    this.language = 0;
                    content_current = content_eng;
                    break;
            }
        }
        #endregion


        #region initital all content of labels
        /// <summary>
        /// Adds every entry in a fixed order. For each entry it adds one key to the static
        /// labelName, then one text to each of the five instance lists, so a key's index equals the
        /// index of its texts. Adding an entry means adding all six lines together; leaving one out
        /// shifts every later text by one in that language. The method appends rather than
        /// replaces, so calling it twice on one instance doubles that instance's lists as well as
        /// the shared keys.
        /// </summary>
        public void initialContent()
        {
            #region Form & General
            // First entry: index 0 in all six lists. Keys are matched by exact, case-sensitive
            // comparison, so callers must pass this text exactly as written.
            labelName.Add("Backup");
            content_eng.Add("Backup");
            content_tw.Add("備份");
            content_cn.Add("备份");
            content_jp.Add("バックアップ");
            content_ru.Add("Резервное копирование");

            // The trailing comments name the kind of control or dialog that shows the text; they
            // have no effect on lookup.
            labelName.Add("Backup destination not found");//MessageBox
            content_eng.Add("Backup destination not found");
            content_tw.Add("備份的目的地不存在");
            content_cn.Add("备份的目的地不存在");
            content_jp.Add("バックアップ先が見つかりません");
            content_ru.Add("Директория, выбранная для сохранения запасных копий, не найдена");

            labelName.Add("Back");//Button.Tag
            content_eng.Add("Back");
            content_tw.Add("返回");
            content_cn.Add("返回");
            content_jp.Add("戻る");
            content_ru.Add("Назад");

            // Index 3; with language 3, ReadString("Cancel") returns the Japanese text on this
            // block's fourth line.
            labelName.Add("Cancel");//Button.Tag
            content_eng.Add("Cancel");
            content_tw.Add("取消");
            content_cn.Add("取消");
            content_jp.Add("キャンセル");
            content_ru.Add("Отмена");

            labelName.Add("Comment");//Label.Text
            content_eng.Add("Comment");
            content_tw.Add("註解");
            content_cn.Add("注解");
            content_jp.Add("コメント");
            content_ru.Add("Комментарий");

            labelName.Add("Confirm the password");//password inputBox title
            content_eng.Add("Confirm the password");
            content_tw.Add("確認密碼");
            content_cn.Add("确认密码");
            content_jp.Add("パスワードを確認してください");
            content_ru.Add("Подтвердите пароль");

            labelName.Add("Confirm");//Button.Text
            content_eng.Add("Confirm");
            content_tw.Add("確認");
            content_cn.Add("确认");
            content_jp.Add("確認");
            content_ru.Add("Подтвердить");

            labelName.Add("Confirm Delete");//MessageBox
            content_eng.Add("Confirm Delete");
            content_tw.Add("確認刪除");
            content_cn.Add("确认删除");
            content_jp.Add("削除の確認");
            content_ru.Add("Подтвердить удаление");

            // The key and the English text differ in case. A lookup of "Create folder fail" finds
            // nothing because matching is case-sensitive; only "Create Folder fail" returns this
            // entry.
            labelName.Add("Create Folder fail");
            content_eng.Add("Create folder fail");
            content_tw.Add("目錄建立失敗");
            content_cn.Add("目录建立失败");
            content_jp.Add("フォルダの作成失敗");
            content_ru.Add("Не удается создать директорию");

            labelName.Add("Date");//Label.Text
            content_eng.Add("Date");
            content_tw.Add("日期");
            content_cn.Add("日期");
            content_jp.Add("日付");
            content_ru.Add("Дата");

            labelName.Add("Decryption");//DropDownList
            content_eng.Add("Decryption");
            content_tw.Add("解密");
            content_cn.Add("解密");
            content_jp.Add("復元化");
            content_ru.Add("Дешифрование");

            labelName.Add("Device name");//password inputBox title
            content_eng.Add("Device name");
            content_tw.Add("裝置名稱");
            content_cn.Add("设备名称");
            content_jp.Add("デバイス名");
            content_ru.Add("Название устройства");

            labelName.Add("Delete");//Button.Text
            content_eng.Add("Delete");
            content_tw.Add("刪除");
            content_cn.Add("删除");
            content_jp.Add("削除");
            content_ru.Add("Удалить");

            labelName.Add("Delete original files");//Checkbox
            content_eng.Add("Delete original files");
            content_tw.Add("刪除原始檔案");
            content_cn.Add("删除原始文件");
            content_jp.Add("元ファイルの削除");
            content_ru.Add("Удалить изначальный(е) файл(ы)");

            // The key must be passed with the spelling "discription" exactly as written here,
            // since matching is exact.
            labelName.Add("Edit Task name & discription");//Label.Text
            content_eng.Add("Edit Task name & discription");
            content_tw.Add("編輯Task 名稱與描述");
            content_cn.Add("编辑 Task 名称与描述");
            content_jp.Add("タスクネームと 暗号の編集");
            content_ru.Add("Изменить имя задачи и описание");

            labelName.Add("Encryption");//DropDownList
            content_eng.Add("Encryption");
            content_tw.Add("加密");
            content_cn.Add("加密");
            content_jp.Add("暗号化");
            content_ru.Add("Шифрование");

            labelName.Add("Error");//MessageBox
            content_eng.Add("Error");
            content_tw.Add("錯誤");
            content_cn.Add("错误");
            content_jp.Add("エラー");
            content_ru.Add("Ошибка");

            labelName.Add("Failed");//ListView
            content_eng.Add("Failed");
            content_tw.Add("失敗");
            content_cn.Add("失败");
            content_jp.Add("失敗");
            content_ru.Add("Операция не выполнена");

            // This is a separate entry from "Create Folder fail"; the two keys differ, so each
            // needs its own lookup.
            labelName.Add("Fail to create folder");//MessageBox
            content_eng.Add("Fail to create folder");
            content_tw.Add("新增資料夾失敗");
            content_cn.Add("新增文件夹失败");
            content_jp.Add("フォルダの作成に失敗しました");
            content_ru.Add("Не удается создать папку");

            labelName.Add("File");//Label.Text
            content_eng.Add("File");
            content_tw.Add("檔案");
            content_cn.Add("文件");
            content_jp.Add("ファイル");
            content_ru.Add("Файл");

            // The key is not the English text. ReadString("File select") in English returns
            // "Select file". ReadString("Select file", true) returns its input unchanged, because
            // no key matches it.
            labelName.Add("File select");//TreeView.label
            content_eng.Add("Select file");
            content_tw.Add("檔案選擇");
            content_cn.Add("档案选择");
            content_jp.Add("ファイルの選択");
            content_ru.Add("Выбрать файл");

            labelName.Add("File size");//password inputBox title
            content_eng.Add("File size");
            content_tw.Add("檔案空間");
            content_cn.Add("档案空间");
            content_jp.Add("ファイルの容量");
            content_ru.Add("Размер файла");

            labelName.Add("Finished");//ListView
            content_eng.Add("Finished");
            content_tw.Add("完成");
            content_cn.Add("完成");
            content_jp.Add("完成");
            content_ru.Add("Завершено");

            labelName.Add("Folder");//Label.Text
            content_eng.Add("Folder");
            content_tw.Add("資料夾");
            content_cn.Add("文件夹");
            content_jp.Add("フォルダ");
            content_ru.Add("Папка");

            labelName.Add("Item");//ListView column label
            content_eng.Add("Item");
            content_tw.Add("項目");
            content_cn.Add("项目");
            content_jp.Add("項目");
            content_ru.Add("Объект");

            labelName.Add("Language");//Label.Text
            content_eng.Add("Language");
            content_tw.Add("語言");
            content_cn.Add("语言");
            content_jp.Add("言語");
            content_ru.Add("Язык");

            // Its Japanese text is the same as that of the "Language" entry above. The keys still
            // differ, so each is found separately.
            labelName.Add("Language choose");//DropDownList
            content_eng.Add("Language choose");
            content_tw.Add("語言選擇");
            content_cn.Add("语言选择");
            content_jp.Add("言語");
            content_ru.Add("Выбор языка");

            labelName.Add("Name");//Label.Text
            content_eng.Add("Name");
            content_tw.Add("名稱");
            content_cn.Add("名称");
            content_jp.Add("名");
            content_ru.Add("Имя");

            labelName.Add("Next");//Button.Text
            content_eng.Add("Next");
            content_tw.Add("下一步");
            content_cn.Add("下一步");
            content_jp.Add("次");
            content_ru.Add("Вперед");

            labelName.Add("Notice");//MessageBox
            content_eng.Add("Notice");
            content_tw.Add("注意");
            content_cn.Add("注意");
            content_jp.Add("注意");
            content_ru.Add("внимание");

            labelName.Add("New Folder");//TreeView Menu
            content_eng.Add("New Folder");
            content_tw.Add("新資料夾");
            content_cn.Add("新文件夹");
            content_jp.Add("新しいフォルダ");
            content_ru.Add("Новая папка");

            labelName.Add("No files selected");//Label.Text
            content_eng.Add("No files selected");
            content_tw.Add("未選擇任何檔案");
            content_cn.Add("未选择任何档案");
            content_jp.Add("ファイルが選択されていません");
            content_ru.Add("Нет выделенных файлов");

            labelName.Add("Not a valid password");//Messagebox
            content_eng.Add("Not a valid password");
            content_tw.Add("密碼錯誤");
            content_cn.Add("密码错误");
            content_jp.Add("パスワードが違います");
            content_ru.Add("Ошибка пароль");

            labelName.Add("Path");
            content_eng.Add("Path");
            content_tw.Add("路徑");
            content_cn.Add("路径");
            content_jp.Add("パス");
            content_ru.Add("Путь к файлу");

            // Its Japanese text is the same as that of "Not a valid password"; only the key tells
            // the two apart.
            labelName.Add("Passwords are not the same");
            content_eng.Add("Passwords are not the same");
            content_tw.Add("密碼不相同");
            content_cn.Add("密码不相同");
            content_jp.Add("パスワードが違います");
            content_ru.Add("Пароли не идентичны");

            labelName.Add("Please enter a password");
            content_eng.Add("Please enter a password");
            content_tw.Add("請輸入密碼");
            content_cn.Add("请输入密码");
            content_jp.Add("パスワードを入力してください");
            content_ru.Add("Пожалуйста, введите пароль");

            labelName.Add("Project name");//password inputBox title
            content_eng.Add("Project name");
            content_tw.Add("專案名稱");
            content_cn.Add("专案名称");
            content_jp.Add("プロジェクト名");
            content_ru.Add("Наименование проекта");

            // The key "Same file path" returns text about duplicate names. Lookups go by key,
            // never by the English wording.
            labelName.Add("Same file path");
            content_eng.Add("Duplicate file names in this folder");
            content_tw.Add("此位置已經有同名的檔案");
            content_cn.Add("此位置已经有同名的档案");
            content_jp.Add("同じ名前のファイルが存在します");
            content_ru.Add("В этой папке уже есть файл с таким именем");

            labelName.Add("Same task name");//Messagebox
            content_eng.Add("Same task name");
            content_tw.Add("Task 名稱重覆");
            content_cn.Add("Task 名称重复");
            content_jp.Add("タスク名が同じです");
            content_ru.Add("Имя задачи уже существует");

            labelName.Add("Scanning");//Label.Text
            content_eng.Add("Scanning");
            content_tw.Add("掃描中");
            content_cn.Add("扫描中");
            content_jp.Add("スキャンしています");
            content_ru.Add("В процессе сканирования");

            labelName.Add("Scan storage device");//MessageBox
            content_eng.Add("Scan storage device");
            content_tw.Add("掃描儲存裝置");
            content_cn.Add("扫描存储装置");
            content_jp.Add("ストレージデバイスのスキャン");
            content_ru.Add("Сканировать накопитель");

            labelName.Add("Select destination for backup");//TreeView.label
            content_eng.Add("Select destination for backup");
            content_tw.Add("選取儲存備份的 目的地");
            content_cn.Add("选取储存备份的 目的地");
            content_jp.Add("バックアップ先 を選択して ください");
            content_ru.Add("Выбрать назначение для резервной копии");

            labelName.Add("Status");//ListView column label
            content_eng.Add("Status");
            content_tw.Add("狀態");
            content_cn.Add("状态");
            content_jp.Add("ステイタス");
            content_ru.Add("Статус");

            labelName.Add("Size");//Label.Text
            content_eng.Add("Size");
            content_tw.Add("大小");
            content_cn.Add("大小");
            content_jp.Add("容量");
            content_ru.Add("Размер");

            labelName.Add("Start to backup?");//MessageBox title
            content_eng.Add("Start to backup?");
            content_tw.Add("開始執行備份?");
            content_cn.Add("开始执行备份?");
            content_jp.Add("バックアップを開始しますか？");
            content_ru.Add("Начать создание резервных копий?");

            labelName.Add("Restore");//Button.Text
            content_eng.Add("Restore");
            content_tw.Add("還原");
            content_cn.Add("还原");
            content_jp.Add("復元");
            content_ru.Add("Восстановить");

            labelName.Add("Revise time");//ListView column label
            content_eng.Add("Revise time");
            content_tw.Add("修改時間");
            content_cn.Add("修改时间");
            content_jp.Add("修正時間");
            content_ru.Add("Время модификации");

            // The key is "Setup password" while the English text is "Set Password".
            labelName.Add("Setup password");//Label.Text
            content_eng.Add("Set Password");
            content_tw.Add("設定密碼");
            content_cn.Add("设定密码");
            content_jp.Add("パスワードの設定");
            content_ru.Add("Установить пароль");

            labelName.Add("Task schedule");//Label.Text
            content_eng.Add("Task schedule");
            content_tw.Add("Task 排程");
            content_cn.Add("Task 排程");
            content_jp.Add("タスクの スケジュール");
            content_ru.Add("Расписание для задачи");

            labelName.Add("Time");//Label.Text
            content_eng.Add("Time");
            content_tw.Add("時間");
            content_cn.Add("时间");
            content_jp.Add("時間");
            content_ru.Add("Время");

            labelName.Add("Type");//ListView column label
            content_eng.Add("Type");
            content_tw.Add("類型");
            content_cn.Add("类別");
            content_jp.Add("種類");
            content_ru.Add("Тип");

            // The key is "View list" while the English text is "Selected files".
            labelName.Add("View list");//Label.Text
            content_eng.Add("Selected files");
            content_tw.Add("檢視勾選");
            content_cn.Add("检视勾选");
            content_jp.Add("選択したファイルを閲覧");
            content_ru.Add("Просмотреть выделенные файлы");

            labelName.Add("Total space");//Label.Text
            content_eng.Add("Total space");
            content_tw.Add("裝置容量");
            content_cn.Add("总容量");
            content_jp.Add("全容量");
            content_ru.Add("Общий объем");

            // At run time the escapes give the key one backslash and one double quote. A caller
            // must pass the same characters, spaces included, for it to match.
            labelName.Add("Maximum of 48 characters in length (do not use \\ / : * ? \")");
            content_eng.Add("Maximum of 48 characters in length (do not use \\ / : * ? \")");
            content_tw.Add("長度限制最多48個字元與數字(不可使用\\ / : * ? \" 字元)");
            content_cn.Add("长度限制最多48个字符与数字(不可使用\\ / : * ? \" 字符)");
            content_jp.Add("半角48文字まで（\\ / : * ? \"の記号は使えません）");
            content_ru.Add("Максимум 48 символов (невозможно использовать  \\ / : * ? \")");

            labelName.Add("Delete former copy before Task starts");
            content_eng.Add("Delete former copy before Task starts");
            content_tw.Add("啟動Task 備份前,先刪除之前的備份");
            content_cn.Add("启动 Task 备份前,先删 除之前的备份");
            content_jp.Add("タスクを始める前に過去のコピーを削除する");
            content_ru.Add("Удалить предыдущие копии перед началом выполнения задачи");

            labelName.Add("Create Backup Shortcut on desktop");
            content_eng.Add("Create Backup Shortcut on desktop");
            content_tw.Add("在桌面建立快速備份工作捷徑");
            content_cn.Add("在桌面建立快速备份工作快捷方式");
            content_jp.Add("バックアップのショートカットをデスクトップに置く");
            content_ru.Add("Создать ярлык на рабочем столе для резервного копирования");

            // The key uses "OTB", while the English text spells out "One Touch Backup".
            labelName.Add("Turn on OTB Backup");
            content_eng.Add("Turn on One Touch Backup");
            content_tw.Add("開啟One Touch Backup功能");
            content_cn.Add("开启One Touch Backup功能");
            content_jp.Add("オープンOne Touch Backup機能");
            content_ru.Add("Открыть One Touch Backup функция");

            labelName.Add("Compress backup");
            content_eng.Add("Compress backup");
            content_tw.Add("壓縮備份");
            content_cn.Add("压缩备份");
            content_jp.Add("バックアップを圧縮する");
            content_ru.Add("Сжать резервную копию");

            labelName.Add("Compress");//prgogress bar tag name
            content_eng.Add("Compress");
            content_tw.Add("壓縮");
            content_cn.Add("压缩");
            content_jp.Add("圧縮");
            content_ru.Add("Сжатие");

            labelName.Add("Space available");//Label.Text
            content_eng.Add("Space available");
            content_tw.Add("可用空間");
            content_cn.Add("可用空间");
            content_jp.Add("空き容量");
            content_ru.Add("Доступная емкость");

            // The English text ends with a period that the key lacks.
            labelName.Add("The task named already exists");
            content_eng.Add("The task named already exists.");
            content_tw.Add("專案名稱已經存在");
            content_cn.Add("专案名称已经存在");
            content_jp.Add("プロジェクト名すでに存在します");
            content_ru.Add("Такая наименование проекта уже существует");

            labelName.Add("Please select at least one file"); //MessageBox
            content_eng.Add("Please select at least one file");
            content_tw.Add("請至少選擇一個檔案");
            content_cn.Add("请至少选择一个档案");
            content_jp.Add("少なくともひとつのファイルを選択してください");
            content_ru.Add("Пожалуйста, выделите по крайней мере один файл");

            labelName.Add("Are you sure to delete folder ?");
            content_eng.Add("Are you sure to delete folder ?");
            content_tw.Add("確定要刪除選取的儲存裝置資料夾?");
            content_cn.Add("你确定要删除该文件夹？");
            content_jp.Add("USBフォルダを削除します。よろしいですか？");
            content_ru.Add("Вы подтверждаете удаление папки?");

            labelName.Add("Same backup source and destination");//MessageBox
            content_eng.Add("Same backup source and destination");
            content_tw.Add("備份的來源與目的地路徑重疊");
            content_cn.Add("备份的来源与目的地路径重迭");
            content_jp.Add("バックアップ先とばっぷアップ元が同じです");
            content_ru.Add("Источник и назначение для резервного копирования совпадают");

            labelName.Add("Please select at least one directory"); //MessageBox
            content_eng.Add("Please select at least one directory");
            content_tw.Add("請至少選擇一個目錄");
            content_cn.Add("请至少选择一个目录");
            content_jp.Add("少なくともひとつのフォルダを選択してください");
            content_ru.Add("Пожалуйста, выделите по крайней мере одну директорию");

            labelName.Add("Please make sure the time is correct");//MessageBox
            content_eng.Add("Please make sure the time is correct");
            content_tw.Add("請確認時間是否正確");
            content_cn.Add("请确认时间是否正确");
            content_jp.Add("時間が正しいか確認してください");
            content_ru.Add("Пожалуйста, убедитесь что задано правильное время");

            // The trigger entries use identifier-style keys with readable texts; for example,
            // "NoneTrigger" returns "None" in English.
            labelName.Add("NoneTrigger");//Drop down list
            content_eng.Add("None");
            content_tw.Add("無");
            content_cn.Add("无");
            content_jp.Add("なし");
            content_ru.Add("Нет");

            labelName.Add("DailyTrigger");//Drop down list
            content_eng.Add("Daily");
            content_tw.Add("每日");
            content_cn.Add("每日");
            content_jp.Add("毎日");
            content_ru.Add("Ежедневно");

            labelName.Add("WeeklyTrigger");//Drop down list
            content_eng.Add("Weekly");
            content_tw.Add("每週");
            content_cn.Add("每周");
            content_jp.Add("毎週");
            content_ru.Add("Еженедельно");

            // This entry sits between "WeeklyTrigger" and "MonthlyTrigger". Position in the lists
            // only sets indexes and means nothing to lookups.
            labelName.Add("Information");//MessageBox
            content_eng.Add("Information");
            content_tw.Add("資訊");
            content_cn.Add("信息");
            content_jp.Add("情報");
            content_ru.Add("Информация");

            labelName.Add("MonthlyTrigger");//Drop down list
            content_eng.Add("Monthly");
            content_tw.Add("每月");
            content_cn.Add("每月");
            content_jp.Add("毎月");
            content_ru.Add("Ежемесячно");

            // The weekday keys are the English day names. The Japanese and Russian texts are short
            // forms, while the others are full names.
            labelName.Add("Monday");//Drop down list
            content_eng.Add("Monday");
            content_tw.Add("星期一");
            content_cn.Add("星期一");
            content_jp.Add("月");
            content_ru.Add("Пн");

            labelName.Add("Tuesday");//Drop down list
            content_eng.Add("Tuesday");
            content_tw.Add("星期二");
            content_cn.Add("星期二");
            content_jp.Add("火");
            content_ru.Add("Вт");

            labelName.Add("Wednesday");//Drop down list
            content_eng.Add("Wednesday");
            content_tw.Add("星期三");
            content_cn.Add("星期三");
            content_jp.Add("水");
            content_ru.Add("Ср");

            labelName.Add("Thursday");//Drop down list
            content_eng.Add("Thursday");
            content_tw.Add("星期四");
            content_cn.Add("星期四");
            content_jp.Add("木");
            content_ru.Add("Чт");

            labelName.Add("Friday");//Drop down list
            content_eng.Add("Friday");
            content_tw.Add("星期五");
            content_cn.Add("星期五");
            content_jp.Add("金");
            content_ru.Add("Пт");

            labelName.Add("Saturday");//Drop down list
            content_eng.Add("Saturday");
            content_tw.Add("星期六");
            content_cn.Add("星期六");
            content_jp.Add("土");
            content_ru.Add("Сб");

            labelName.Add("Sunday");//Drop down list
            content_eng.Add("Sunday");
            content_tw.Add("星期日");
            content_cn.Add("星期日");
            content_jp.Add("日");
            content_ru.Add("Вс");

            labelName.Add("No backup data");//Label.Text
            content_eng.Add("No backup data");
            content_tw.Add("無備份資料");
            content_cn.Add("无备份资料");
            content_jp.Add("バックアップデータがありません。");
            content_ru.Add("Резервные копии отсутствуют");

            labelName.Add("No data");//Label.Text
            content_eng.Add("No data");
            content_tw.Add("無資料");
            content_cn.Add("无资料");
            content_jp.Add("ファイルがありません");
            content_ru.Add("Нет данных");

            labelName.Add("Delete folder");//Label.Text
            content_eng.Add("Delete folder");
            content_tw.Add("刪除資料夾");
            content_cn.Add("删除文件夹");
            content_jp.Add("フォルダ削除");
            content_ru.Add("Удалить папку");

            labelName.Add("Wait");//Label.Text
            content_eng.Add("Wait");
            content_tw.Add("等待");
            content_cn.Add("等待");
            content_jp.Add("待つ");
            content_ru.Add("Подождите");

            labelName.Add("Last backup date");//Label.Text
            content_eng.Add("Last backup date");
            content_tw.Add("最近備份時間");
            content_cn.Add("最近备份时间");
            content_jp.Add("最後のバックアップ日");
            content_ru.Add("Дата последнего резервного копирования");

            labelName.Add("Yes");//Radio Button
            content_eng.Add("Yes");
            content_tw.Add("是");
            content_cn.Add("是");
            content_jp.Add("はい");
            content_ru.Add("Да");

            // "No" shares its Russian text with "NoneTrigger", but the keys differ, so each is
            // found on its own.
            labelName.Add("No");//Radio Button
            content_eng.Add("No");
            content_tw.Add("否");
            content_cn.Add("否");
            content_jp.Add("いいえ");
            content_ru.Add("Нет");

            // This key is added again later with the same texts; lookups return this earlier
            // entry.
            labelName.Add("Select backup file for restore");//MessageBox
            content_eng.Add("Select backup file for restore");
            content_tw.Add("選取想要還原的備份資料");
            content_cn.Add("选取想要还原的备份数据");
            content_jp.Add("リストアするバックアップファイルを選択してください");
            content_ru.Add("Выбрать файл резервной копии для восстановления");

            labelName.Add("Select for restore");//MessageBox
            content_eng.Add("Select for restore");
            content_tw.Add("選取還原的目的地");
            content_cn.Add("选取还原的目的地");
            content_jp.Add("リストアを選択する");
            content_ru.Add("Выбрать для восстановления");

            labelName.Add("Restore to original path");//Checkbox
            content_eng.Add("Restore to original path");
            content_tw.Add("還原至原備份路徑");
            content_cn.Add("还原至原备份路径");
            content_jp.Add("元のファイルの場所にリストアする");
            content_ru.Add("Восстановить на прежнее место");

            labelName.Add("Restore to other path");//Checkbox
            content_eng.Add("Restore to other path");
            content_tw.Add("還原至其他路徑");
            content_cn.Add("还原至其它路径");
            content_jp.Add("任意の場所にリストアする");
            content_ru.Add("Восстановить в другое место");

            labelName.Add("Process same file name");//MessageBox
            content_eng.Add("Process same file name");
            content_tw.Add("相同檔案之處理");
            content_cn.Add("相同档案之处理");
            content_jp.Add("同じファイルを処理する");
            content_ru.Add("Обработка файла с одинаковым именем");

            labelName.Add("Destination");//Label
            content_eng.Add("Destination");
            content_tw.Add("目的地");
            content_cn.Add("目的地");
            content_jp.Add("バックアップ");
            content_ru.Add("Конечная директория");

            labelName.Add("Latest file");//Radio Button
            content_eng.Add("Latest file");
            content_tw.Add("時間最新的檔案");
            content_cn.Add("最近的文件");
            content_jp.Add("最新ファイル");
            content_ru.Add("Последний файл");

            labelName.Add("Override");//Radio Button
            content_eng.Add("Override");
            content_tw.Add("覆寫");
            content_cn.Add("复制");
            content_jp.Add("コピー");
            content_ru.Add("Копировать");

            labelName.Add("Skip");//Radio Button
            content_eng.Add("Skip");
            content_tw.Add("略過");
            content_cn.Add("略过");
            content_jp.Add("スキップ");
            content_ru.Add("Пропустить");

            labelName.Add("Project backup");
            content_eng.Add("Project backup");
            content_tw.Add("專案備份");
            content_cn.Add("专案备份");
            content_jp.Add("プロジェクトのバックアップ");
            content_ru.Add("Резервное копирование проекта");

            labelName.Add("Data encryption");
            content_eng.Add("Data encryption");
            content_tw.Add("資料加密");
            content_cn.Add("数据加密");
            content_jp.Add("ファイル暗号化");
            content_ru.Add("Шифрование данных");

            labelName.Add("My Favorite backup");
            content_eng.Add("My favorite backup");
            content_tw.Add("“我的最愛”備份");
            content_cn.Add("“我的最爱”备份");
            content_jp.Add("お気に入りのバックアップ");
            content_ru.Add("Резервное копирование папки Избранное");

            labelName.Add("Cloud Data");
            content_eng.Add("Data in the Cloud");
            content_tw.Add("雲端資料");
            content_cn.Add("云端资料");
            content_jp.Add("クラウド上のデータ");
            content_ru.Add("Файлы, сохраненные на облачном хранилище");

            labelName.Add("Select folder");
            content_eng.Add("Select folder");
            content_tw.Add("選擇資料夾");
            content_cn.Add("选择数据夹");
            content_jp.Add("フォルダを選択してください");
            content_ru.Add("Выбрать папку");

            // Second copy of an earlier key. A search stops at the earlier index, so this entry is
            // never returned by key, yet it keeps its slot so later entries stay aligned.
            labelName.Add("Select backup file for restore");
            content_eng.Add("Select backup file for restore");
            content_tw.Add("選取想要還原的備份資料");
            content_cn.Add("选取想要还原的备份数据");
            content_jp.Add("リストアするバックアップファイルを選択してください");
            content_ru.Add("Выбрать файл резервной копии для восстановления");

            // The key contains typographic quotation marks, not straight ones; a key typed with
            // straight quotes will not match.
            labelName.Add("Delete “My favorite” from storage device");//MessageBox
            content_eng.Add("Delete “My favorite” from storage device");
            content_tw.Add("刪除現有儲存裝置內”我的最愛”資料");
            content_cn.Add("删除现有存储装置内“我的最爱”数据");
            content_jp.Add("USBフラッシュから「お気に入り」の削除");
            content_ru.Add("Удалить папку Мои документы с накопителя");

            // These keys use „ and “ marks, which differ from the “ ” in the entry above. Callers
            // must use the same marks as the key.
            labelName.Add("Renew „My favorite“ from computer");
            content_eng.Add("Renew „My favorite“ from computer");
            content_tw.Add("從PC更新資料到儲存裝置");
            content_cn.Add("从PC更新数据到存储装置");
            content_jp.Add("USBフラッシュの 「お気に入り」更新");
            content_ru.Add("Обновить папку Мои документы с компьютера");

            labelName.Add("Renew „My favorite“ from storage device");
            content_eng.Add("Renew „My favorite“ from storage device");
            content_tw.Add("從儲存裝置更新資料到PC");
            content_cn.Add("从存储装置更新数据到PC");
            content_jp.Add("PCの「お気に入り」更新");
            content_ru.Add("Обновить папку Мои документы с накопителя");

            labelName.Add("Before you begin, please close the browser");
            content_eng.Add("Before you begin, please close the browser");
            content_tw.Add("開始操作前, 請先關閉瀏覽器");
            content_cn.Add("开始操作前, 请先关闭浏览器");
            content_jp.Add("ブラウザを閉じてから操作してください");
            content_ru.Add("Перед началом работы, пожалуйста закройте ваш браузер");

            labelName.Add("Storage device");
            content_eng.Add("Storage device");
            content_tw.Add("存儲設備");
            content_cn.Add("存储设备");
            content_jp.Add("ストレージ");
            content_ru.Add("Накопитель");

            labelName.Add("Start");
            content_eng.Add("Start");
            content_tw.Add("開始");
            content_cn.Add("开始");
            content_jp.Add("開始");
            content_ru.Add("Начать");

            // Duplicate of the earlier "Delete" key with the same texts; only the earlier entry is
            // ever returned.
            labelName.Add("Delete");
            content_eng.Add("Delete");
            content_tw.Add("刪除");
            content_cn.Add("删除");
            content_jp.Add("削除");
            content_ru.Add("Удалить");

            // Duplicate of the earlier "Status" key; like "Delete" above, only the first entry is
            // returned.
            labelName.Add("Status");
            content_eng.Add("Status");
            content_tw.Add("狀態");
            content_cn.Add("状态");
            content_jp.Add("ステイタス");
            content_ru.Add("Статус");

            labelName.Add("Version");
            content_eng.Add("Version");
            content_tw.Add("版本");
            content_cn.Add("版本");
            content_jp.Add("バージョン");
            content_ru.Add("Версия");

            labelName.Add("Fail to create Task");
            content_eng.Add("Fail to create Task");
            content_tw.Add("專案建立失敗");
            content_cn.Add("专案建立失败");
            content_jp.Add("プロジェクトの作成に失敗しました");
            content_ru.Add("Не удается создать задачу");

            labelName.Add("View log file");
            content_eng.Add("View log file");
            content_tw.Add("檢視記錄檔");
            content_cn.Add("检查记录文件");
            content_jp.Add("ログファイルの観覧");
            content_ru.Add("Открыть лог-файл");

            labelName.Add("Backup project");
            content_eng.Add("Backup project");
            content_tw.Add("備份專案");
            content_cn.Add("备份专案");
            content_jp.Add("バックアップ");
            content_ru.Add("Резервное копирование");

            labelName.Add("Restore project");
            content_eng.Add("Restore project");
            content_tw.Add("還原專案");
            content_cn.Add("还原专案");
            content_jp.Add("プロジェクトの復元");
            content_ru.Add("Восстановить проект");

            labelName.Add("File encryption");
            content_eng.Add("File encryption");
            content_tw.Add("檔案加密");
            content_cn.Add("文件加密");
            content_jp.Add("ファイルの暗号化");
            content_ru.Add("Шифрование файла");

            labelName.Add("File decryption");
            content_eng.Add("File decryption");
            content_tw.Add("檔案解密");
            content_cn.Add("文件解密");
            content_jp.Add("ファイルの暗号解除");
            content_ru.Add("Дешифрование файла");

            labelName.Add("New user account");
            content_eng.Add("New user account");
            content_tw.Add("新帳戶");
            content_cn.Add("新帐户");
            content_jp.Add("新規アカウント");
            content_ru.Add("Новый аккаунт");

            labelName.Add("Login failed");
            content_eng.Add("Login failed");
            content_tw.Add("登入失敗");
            content_cn.Add("登入失败");
            content_jp.Add("ログインに失敗しました");
            content_ru.Add("Не удается войти");

            labelName.Add("Logout");
            content_eng.Add("Logout");
            content_tw.Add("登出");
            content_cn.Add("注销");
            content_jp.Add("ログアウト");
            content_ru.Add("Выйти");

            labelName.Add("Download");
            content_eng.Add("Download");
            content_tw.Add("下載");
            content_cn.Add("下载");
            content_jp.Add("ダウンロード");
            content_ru.Add("Скачать");

            labelName.Add("Upload");
            content_eng.Add("Upload");
            content_tw.Add("上傳");
            content_cn.Add("上传");
            content_jp.Add("アップロード");
            content_ru.Add("Загрузить");

            labelName.Add("Uploaded file or folder");//MessageBox
            content_eng.Add("Uploaded file or folder");
            content_tw.Add("上傳的檔案或資料夾");
            content_cn.Add("上传的档案或文件夹");
            content_jp.Add("アップロードするファイルやフォルダ");
            content_ru.Add("Загруженный файл или папка");

            labelName.Add("Destination folder for download");//MessageBox
            content_eng.Add("Destination folder for download");
            content_tw.Add("下載的目的資料夾");
            content_cn.Add("下载的目的文件夹");
            content_jp.Add("ダウンロードするファイルやフォルダ");
            content_ru.Add("Папка для сохранения скаченных файлов");

            labelName.Add("Please check the network connection");//MessageBox
            content_eng.Add("Please check the network connection");
            content_tw.Add("請檢查網路連線");
            content_cn.Add("请检查网络连线");
            content_jp.Add("インターネット接続を確認してください");
            content_ru.Add("Пожалуйста убедитесь, что имеется подключение к сети");

            labelName.Add("Device not found");//MessageBox
            content_eng.Add("Device not found");
            content_tw.Add("找不到可用的儲存裝置");
            content_cn.Add("找不到可用的存储装置");
            content_jp.Add("デバイスが見つかりません");
            content_ru.Add("Устройство не найдено");

            labelName.Add("File not found");//MessageBox
            content_eng.Add("File not found");
            content_tw.Add("找不到檔案");
            content_cn.Add("找不到档案");
            content_jp.Add("ファイルが見つかりません");
            content_ru.Add("Файл не найден");

            labelName.Add("This folder name already exists");
            content_eng.Add("This folder name already exists");
            content_tw.Add("資料夾名稱重覆");
            content_cn.Add("文件夹名称重复");
            content_jp.Add("フォルダは既に存在しています");
            content_ru.Add("Папка с таким именем уже существует");

            labelName.Add("Data error");//Label
            content_eng.Add("Data error");
            content_tw.Add("資料錯誤");
            content_cn.Add("资料错误");
            content_jp.Add("データエラーです");
            content_ru.Add("Ошибка данных");

            labelName.Add("Delete backup");//MessageBox
            content_eng.Add("Delete backup");
            content_tw.Add("刪除備份資料");
            content_cn.Add("删除备份资料");
            content_jp.Add("バックアップの消去");
            content_ru.Add("Удалить резервную копию");

            labelName.Add("File count");//Label
            content_eng.Add("File count");
            content_tw.Add("檔案個數");
            content_cn.Add("档案个数");
            content_jp.Add("ファイル数");
            content_ru.Add("Количество файлов");

            labelName.Add("Setup");
            content_eng.Add("Setup");
            content_tw.Add("設定");
            content_cn.Add("設定");
            content_jp.Add("セット");
            content_ru.Add("Настроить");

            // Only a message text; nothing in this class checks path length.
            labelName.Add("Path longer than 260 characters");//MessageBox
            content_eng.Add("Path longer than 260 characters");
            content_tw.Add("路徑長度大於 260 字");
            content_cn.Add("路径长度大于 260 字");
            content_jp.Add("260 文字より長いパス");
            content_ru.Add("Путь больше чем 260 символов");

            labelName.Add("Select an encryption File");
            content_eng.Add("Select an encryption File");
            content_tw.Add("選擇已加密檔案");
            content_cn.Add("选择已加密档案");
            content_jp.Add("暗号化ファイルを選らんえ下さい");
            content_ru.Add("Выберите зашифрованный файл");

            labelName.Add("Fail to open this task");
            content_eng.Add("Fail to open this task");
            content_tw.Add("專案開啟失敗");
            content_cn.Add("专案开启失败");
            content_jp.Add("タスクが開けません");
            content_ru.Add("Ошибка запуска задачи");

            labelName.Add("Record");
            content_eng.Add("Record");
            content_tw.Add("記錄");
            content_cn.Add("记录");
            content_jp.Add("レコード");
            content_ru.Add("Запись");

            labelName.Add("Schedule");
            content_eng.Add("Schedule");
            content_tw.Add("排程");
            content_cn.Add("排程");
            content_jp.Add("スケジュール");
            content_ru.Add("График");

            labelName.Add("Data reading");
            content_eng.Add("Data reading");
            content_tw.Add("資訊讀取中");
            content_cn.Add("信息读取中");
            content_jp.Add("データ読み込み中");
            content_ru.Add("Данные считываются");

            labelName.Add("A read error occurred");
            content_eng.Add("A read error occurred");
            content_tw.Add("讀取失敗");
            content_cn.Add("读取失败");
            content_jp.Add("読み込みエラー");
            content_ru.Add("Произошла ошибка чтения");

            labelName.Add("Account");
            content_eng.Add("Account");
            content_tw.Add("帳戶");
            content_cn.Add("帐户");
            content_jp.Add("アカウント");
            content_ru.Add("Аккунт");

            labelName.Add("Last backup");
            content_eng.Add("Last backup");
            content_tw.Add("最近備份");
            content_cn.Add("最近备份");
            content_jp.Add("最後のバックアップ");
            content_ru.Add("Последнее резервное копирование");

            labelName.Add("Login");
            content_eng.Add("Login");
            content_tw.Add("登入");
            content_cn.Add("登入");
            content_jp.Add("ログイン");
            content_ru.Add("Логин");

            labelName.Add("Only file(s) or a single directory can be uploaded");
            content_eng.Add("Only file(s) or a single directory can be uploaded");
            content_tw.Add("只支援檔案或單一目錄上傳");
            content_cn.Add("只支持档案或单一目录上传");
            content_jp.Add("ファイルまたはアップロードするディレクトリは 1 つだけをサポートしています");
            content_ru.Add("Могут быть загружены только файл(ы) или каталог");

            labelName.Add("Fail to start scheduled tasks");
            content_eng.Add("Fail to start scheduled tasks");
            content_tw.Add("Task 排程啟用失敗");
            content_cn.Add("Task 排程启用失败");
            content_jp.Add("スケジュールタスクが開始できません");
            content_ru.Add("Планировщик задач не запускается");

            labelName.Add("User's manual");
            content_eng.Add("User's manual");
            content_tw.Add("使用手冊");
            content_cn.Add("使用手册");
            content_jp.Add("ユーザーマニュアル");
            content_ru.Add("Руководство пользователя");

            labelName.Add("Downloading");
            content_eng.Add("Downloading");
            content_tw.Add("下載中");
            content_cn.Add("下载中");
            content_jp.Add("ダウンロード中");
            content_ru.Add("Идет загрузка");

            labelName.Add("Download user's manual");
            content_eng.Add("Download user's manual");
            content_tw.Add("下載使用手冊");
            content_cn.Add("下载使用手册");
            content_jp.Add("ユーザーマニュアルをダウンロードして下さい");
            content_ru.Add("Скачать руководство пользователя");

            // Last entry. All six lists end here with equal counts, which is what lets ReadString
            // use one index for all of them.
            labelName.Add("Open user's manual");
            content_eng.Add("Open user's manual");
            content_tw.Add("讀取使用手冊");
            content_cn.Add("读取使用手册");
            content_jp.Add("ユーザーマニュアルを開けて下さい");
            content_ru.Add("Открыть руководство пользователя");

            #endregion

        }
        #endregion


        #region read string by key
        /// <summary>
        /// Read the string by label name key
        /// </summary>
        /// <param name="name">label name key</param>
        /// <returns>translated string</returns>
        public string ReadString(string name)
        {
            // Stays empty when no key matches, so an unknown key yields an empty string, not null.
            string result = "";
            // Linear search from index 0, so with duplicate keys the earliest one wins. Each call
            // costs up to one comparison per key.
            for (int i = 0; i < labelName.Count(); i++)
            {
                // initialContent adds no null keys, so with the lists filled there, the search
                // runs until it finds a match or reaches the end.
                if (labelName[i] == null)
                    break;
                // string.Compare with two arguments is case-sensitive and culture-aware. A null
                // name compares as less than any key, so it never matches and the result stays
                // empty.
                if (string.Compare(name, labelName[i]) == 0)
                {
                    // The index found in labelName is used directly in content_current, so that
                    // list must hold at least i + 1 entries. Example: "Back" is at index 2, so
                    // with language 1 this returns the Traditional Chinese text added with it.
                    result = content_current[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Read the string by label name key
        /// </summary>
        /// <param name="name">label name key</param>
        /// <param name="CantFindReturn">true = return input name when cann't find content</param>
        /// <returns>translated string</returns>
        public string ReadString(string name, bool CantFindReturn)
        {
            string result = "";
            // The starting value decides what a miss returns. ReadString("Foo", true) returns
            // "Foo", and ReadString("Foo", false) returns an empty string; a null key with true
            // returns null.
            if (CantFindReturn)
                result = name;
            // Same search and first-match rule as the single-argument overload.
            for (int i = 0; i < labelName.Count(); i++)
            {
                if (labelName[i] == null)
                    break;
                if (string.Compare(name, labelName[i]) == 0)
                {
                    // A found text replaces the preset fallback, whichever one was chosen.
                    result = content_current[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Read the string array by label name key
        /// </summary>
        /// <param name="names">label name keys</param>
        /// <param name="CantFindReturn">true = return input keys when cann't find contents</param>
        /// <returns>translated string array</returns>
        public string[] ReadString(string[] names, bool CantFindReturn)
        {
            // Clone gives a new array holding the same strings, so the caller's array is never
            // changed. A null names array throws NullReferenceException here.
            string[] result = (string[])names.Clone();
            for (int i = 0; i < result.Length; i++)
            {
                // Without the fallback, each slot is cleared before its search, so every miss
                // becomes an empty string.
                if (!CantFindReturn)
                    result[i] = "";
                // Each name gets its own full scan, so the cost grows with the number of names
                // times the number of keys.
                for (int j = 0; j < labelName.Count(); j++)
                {
                    if (labelName[j] == null)
                        break;
                    // Compares against names[i], not result[i], because result[i] may already have
                    // been cleared.
                    if (string.Compare(names[i], labelName[j]) == 0)
                    {
                        // Example: names "Yes" and "Foo" with language 1. CantFindReturn false
                        // gives 是 and an empty string; true gives 是 and "Foo". A null element with
                        // true stays null.
                        result[i] = content_current[j];
                        break;
                    }
                }
            }
            // The result always has the same length as names, one slot per input key in the same
            // order.
            return result;
        }
        #endregion
    }
}
