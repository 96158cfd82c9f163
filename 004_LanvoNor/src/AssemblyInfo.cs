using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyCompany(LanvoNor.VersionInfo.AssemblyCompanyName)]
[assembly: AssemblyProduct(LanvoNor.VersionInfo.AssemblyProduct)]
[assembly: AssemblyCopyright(LanvoNor.VersionInfo.AssemblyCopyright)]
[assembly: AssemblyTrademark(LanvoNor.VersionInfo.AssemblyTrademark)]
[assembly: AssemblyCulture("")]
[assembly : NeutralResourcesLanguage("ru-RU")]

// В параметре ThemeInfo указывается расположение словарей ресурсов, относящихся к теме.
// Первый параметр определяет расположение ресурса словаря,
// относящегося к теме, если ресурс не найден на странице 
// (в этом случае также используются словари ресурсов страницы и ресурсы приложения)
// или в любом из словарей ресурсов приложения.
//  
// Второй параметр определяет расположения ресурса словаря общей темы,
// если ресурс не найден на странице, в 
// приложении или в словаре ресурсов, относящегося к конкретной теме.
[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //где может быть найден словарь ресурсов, зависящий от темы 
    //(используется, если ресурс не найден на странице, 
    // в приложении или в словаре ресурсов общей темы)
    ResourceDictionaryLocation.SourceAssembly //где может быть найден словарь ресурсов, зависящий от общей темы 
    //(используется, если ресурс не найден на странице, 
    // в приложении или в словаре ресурсов, зависящего от темы)
)]

[assembly: AssemblyVersion(LanvoNor.VersionInfo.AssemblyVersion)]
[assembly: AssemblyFileVersion(LanvoNor.VersionInfo.AssemblyFileVersion)]
[assembly: ComVisible(false)]    //сделаем все типы в сборке невидимыми для COM
