/* Stand-in for the Windows kernel32 console functions that TagConverter.exe calls
 * (TagConverter/src/Program.cs: AttachConsole, FreeConsole). Mono has no kernel32,
 * so TagConverter.exe.config maps "kernel32"/"kernel32.dll" to this library (libkernel32.so).
 * On Linux a process already writes to the terminal of the shell that started it, so
 * attaching to the parent's console and freeing it need no work; both report success.
 * Built by TagConverter/TagConverter.csproj: gcc -shared -fPIC -o bin/libkernel32.so kernel32.c */

int AttachConsole(int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}

int FreeConsole(void)
{
    return 1;
}
