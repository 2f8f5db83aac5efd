'use strict';
// The window's page: every view and the first-run overlay, over the host's chrome.webview bridge.

const VIEWS = ['activity', 'backup', 'links', 'settings', 'account', 'about', 'help'];
// The drive's share-link API, reached through the page's own origin; the host forwards it with the session's token.
const LINKS_API = 'api/v1/links';

// Texts: key -> [English, French].
const S = {
  activity: ['Activity', 'Activité'], backup: ['Backup', 'Sauvegarde'], links: ['Shared links', 'Liens partagés'],
  settings: ['Settings', 'Réglages'], account: ['Account', 'Compte'], about: ['About', 'À propos'], help: ['Help', 'Aide'],
  'signed-out': ['Signed out', 'Déconnecté'], error: ['Needs attention', 'À vérifier'], offline: ['Offline', 'Hors ligne'],
  paused: ['Paused', 'En pause'], working: ['Syncing…', 'Synchronisation…'], 'up-to-date': ['Up to date', 'À jour'],
  no_bridge: ['This page only works inside the Miritia Drive window.', 'Cette page ne fonctionne que dans la fenêtre de Miritia Drive.'],
  done: ['Done.', 'C’est fait.'], cancelled: ['Cancelled.', 'Annulé.'], loading: ['Loading…', 'Chargement…'], none: ['Nothing here.', 'Rien ici.'],
  unexpected: ['Something went wrong', 'Une erreur est survenue'],
  pause: ['Pause', 'Mettre en pause'], resume: ['Resume', 'Reprendre'], for_h: ['for', 'pendant'], hours: ['hours', 'heures'],
  open_folder: ['Open folder', 'Ouvrir le dossier'], retry: ['Retry', 'Réessayer'], status: ['Status', 'État'],
  pending: ['to sync', 'à synchroniser'], queued: ['queued', 'en file'], failed: ['failed', 'en échec'], missing: ['missing', 'manquants'],
  unsyncable: ['cannot sync', 'non synchronisables'], last_synced: ['Last synced', 'Dernière synchro'], paused_until: ['Paused until', 'En pause jusqu’à'],
  sign_in: ['Sign in', 'Se connecter'], cancel_sign_in: ['Cancel sign-in', 'Annuler la connexion'],
  awaiting: ['Finish signing in in your browser.', 'Terminez la connexion dans votre navigateur.'],
  held: ['deletions are on hold: check them before they reach the drive.', 'suppressions sont retenues : vérifiez-les avant qu’elles n’atteignent le drive.'],
  confirm_del: ['Delete them', 'Les supprimer'], restore_del: ['Restore them', 'Les restaurer'],
  transfers: ['Transfers', 'Transferts'], problems: ['Problems', 'Problèmes'], recent: ['Recent activity', 'Activité récente'],
  up: ['↑', '↑'], down: ['↓', '↓'], local: ['•', '•'],
  updated: ['updated', 'modifié'], folder_made: ['folder made', 'dossier créé'], renamed: ['renamed', 'renommé'], relocated: ['moved', 'déplacé'],
  trashed: ['to the trash', 'mis à la corbeille'], removed: ['removed', 'supprimé'], setaside: ['set aside', 'mis de côté'], conflict: ['conflict', 'conflit'], hydrated: ['downloaded', 'téléchargé'],
  status_page: ['Service status', 'État du service'], finish_setup: ['Finish setting up', 'Terminer la configuration'],
  suspended: ['Downloads are suspended', 'Les téléchargements sont suspendus'], grace_dl: ['Downloads allowed until', 'Téléchargements permis jusqu’au'],
  grace_del: ['Files deleted from the drive on', 'Fichiers supprimés du drive le'],
  // backup
  backups: ['Backed-up folders', 'Dossiers sauvegardés'], suggestions: ['Suggested folders', 'Dossiers suggérés'],
  add: ['Add', 'Ajouter'], added: ['added', 'ajouté'], remove: ['Remove', 'Retirer'], estimate: ['Estimate', 'Estimer'], enabled: ['On', 'Activé'],
  pick: ['Choose a folder…', 'Choisir un dossier…'], add_picked: ['Back it up', 'Le sauvegarder'], last_run: ['last run', 'dernier passage'],
  files: ['files', 'fichiers'], fits: ['fits', 'tient dans la place'], no_fit: ['does not fit', 'ne tient pas'], too_large: ['too large', 'trop volumineux'],
  available: ['available', 'disponibles'], about_t: ['about', 'environ'], at_limit: ['at your upload limit', 'à votre limite d’envoi'],
  idle: ['idle', 'au repos'], scanning: ['scanning', 'analyse'], uploading: ['uploading', 'envoi'],
  // links
  link_open: ['Open on the drive website', 'Ouvrir sur le site du drive'], revoke: ['Remove link', 'Supprimer le lien'], expires: ['expires', 'expire le'],
  reload: ['Reload', 'Recharger'],
  // settings
  start_on_login: ['Start when I log in', 'Démarrer à l’ouverture de session'], locked: ['(set by the system)', '(fixé par le système)'],
  pause_on_metered: ['Pause on metered connections', 'Pause sur les connexions limitées'],
  pause_on_battery_saver: ['Pause when saving energy', 'Pause en mode économie d’énergie'], notifications: ['Notifications', 'Notifications'],
  upload_limit_kbps: ['Upload limit (KB/s, 0 = none)', 'Limite d’envoi (Ko/s, 0 = aucune)'],
  download_limit_kbps: ['Download limit (KB/s, 0 = none)', 'Limite de réception (Ko/s, 0 = aucune)'],
  language: ['Language', 'Langue'], auto: ['Automatic', 'Automatique'], exclusions: ['Names never synced (one per line)', 'Noms jamais synchronisés (un par ligne)'],
  save: ['Save', 'Enregistrer'], folders: ['Synced folders', 'Dossiers synchronisés'], full_copy: ['The whole drive is kept on this computer.', 'Tout le drive est gardé sur cet ordinateur.'],
  free: ['free', 'libres'], selected: ['selected', 'sélectionnés'], inherited: ['(from its parent)', '(hérité)'],   space: ['Space on this computer', 'Place sur cet ordinateur'], measure: ['Measure', 'Mesurer'], free_space: ['Free up space', 'Libérer de la place'],
  downloaded: ['downloaded', 'téléchargés'], pinned: ['kept on this computer', 'gardés sur cet ordinateur'], freed: ['freed', 'libérés'], skipped: ['skipped', 'ignorés'],
  // account
  plan: ['Plan', 'Offre'], quota: ['Storage', 'Stockage'], of: ['of', 'sur'], device: ['This computer', 'Cet ordinateur'], folder: ['Folder', 'Dossier'],
  hold: ['On hold', 'Bloqué'], manage: ['Manage account', 'Gérer le compte'], sign_out: ['Sign out', 'Se déconnecter'],
  erase: ['Also erase the files on this computer', 'Effacer aussi les fichiers de cet ordinateur'],
  // about / help
  version: ['Version', 'Version'], check_update: ['Check for updates', 'Rechercher une mise à jour'], install: ['Install and restart', 'Installer et redémarrer'],
  export: ['Export diagnostics…', 'Exporter le diagnostic…'], open_log: ['Open log folder', 'Ouvrir le dossier du journal'], saved_as: ['Saved as', 'Enregistré sous'],
  other_app: ['Another sync app is installed', 'Une autre application de synchro est installée'],
  help_text: ['Miritia Drive keeps a folder of this computer in step with your drive. If something looks wrong, export the diagnostics and send them to support.',
    'Miritia Drive garde un dossier de cet ordinateur à l’identique de votre drive. Si quelque chose ne va pas, exportez le diagnostic et envoyez-le au support.'],
  drive_site: ['Open the drive website', 'Ouvrir le site du drive'],
  // setup
  welcome: ['Welcome to Miritia Drive', 'Bienvenue dans Miritia Drive'], welcome_t: ['Sign in to start syncing your drive.', 'Connectez-vous pour synchroniser votre drive.'],
  switch_account: ['Use another account', 'Utiliser un autre compte'], where: ['Where should your drive go?', 'Où placer votre drive ?'],
  use_default: ['Use the default place', 'Utiliser l’emplacement par défaut'], choose_other: ['Choose another place…', 'Choisir un autre emplacement…'],
  use_this: ['Use this folder', 'Utiliser ce dossier'], default_t: ['default', 'par défaut'], preparing: ['Preparing your drive…', 'Préparation du drive…'],
  ready: ['Your drive is ready', 'Votre drive est prêt'], choose_folders: ['Choose what to keep on this computer', 'Choisissez ce que vous gardez sur cet ordinateur'],
  continue: ['Continue', 'Continuer'], backup_t: ['Back up folders of this computer too?', 'Sauvegarder aussi des dossiers de cet ordinateur ?'],
  remind: ['Later', 'Plus tard'], finish: ['Done', 'Terminé'],
  // service banner
  notice: ['Notice', 'Information'], degraded: ['Degraded service', 'Service dégradé'], partial_outage: ['Partial outage', 'Panne partielle'],
  major_outage: ['Major outage', 'Panne majeure'], maintenance: ['Maintenance', 'Maintenance'], ongoing: ['ongoing', 'en cours'], resolved: ['resolved', 'résolu'],
  planned: ['planned', 'prévue'], in_progress: ['in progress', 'en cours'], completed: ['completed', 'terminée'], from: ['from', 'du'], to: ['to', 'au'],
  drive: ['drive', 'drive'], office: ['office', 'bureautique'], desktop: ['desktop apps', 'applications'], shares: ['sharing', 'partage'],
  billing: ['billing', 'facturation'], mail: ['mail', 'messagerie'], all: ['all services', 'tous les services'],
};

// Error codes (bridge refusals, status reasons, item codes) -> words.
const E = {
  unknown_kind: ['This version of the app does not know that request.', 'Cette version de l’application ne connaît pas cette demande.'],
  invalid_limit: ['The number of lines asked for is not valid.', 'Le nombre de lignes demandé n’est pas valide.'],
  invalid_hours: ['The pause length is not valid.', 'La durée de pause n’est pas valide.'],
  invalid_id: ['That item is not valid.', 'Cet élément n’est pas valide.'],
  unknown_entry: ['That item no longer exists.', 'Cet élément n’existe plus.'],
  not_found: ['Not found: it may have been moved or deleted.', 'Introuvable : il a peut-être été déplacé ou supprimé.'],
  invalid_path: ['That path is not valid.', 'Ce chemin n’est pas valide.'],
  refused: ['This is not allowed here.', 'Ce n’est pas permis ici.'],
  invalid_erase: ['The erase choice is not valid.', 'Le choix d’effacement n’est pas valide.'],
  invalid_payload: ['The settings sent are not valid.', 'Les réglages envoyés ne sont pas valides.'],
  invalid_start_on_login: ['The start-at-login choice is not valid.', 'Le choix de démarrage n’est pas valide.'],
  invalid_pause_on_metered: ['The metered-connection choice is not valid.', 'Le choix pour les connexions limitées n’est pas valide.'],
  invalid_pause_on_battery_saver: ['The energy-saving choice is not valid.', 'Le choix d’économie d’énergie n’est pas valide.'],
  invalid_notifications: ['The notifications choice is not valid.', 'Le choix des notifications n’est pas valide.'],
  invalid_upload_limit_kbps: ['The upload limit must be 0, or a whole number from 64 to 1,000,000.', 'La limite d’envoi doit être 0, ou un nombre entier de 64 à 1 000 000.'],
  invalid_download_limit_kbps: ['The download limit must be 0, or a whole number from 64 to 1,000,000.', 'La limite de réception doit être 0, ou un nombre entier de 64 à 1 000 000.'],
  invalid_language: ['That language is not offered.', 'Cette langue n’est pas proposée.'],
  invalid_exclusions: ['Excluded names: at most 100, each up to 260 characters, without / : \\ or control characters.', 'Noms exclus : 100 au plus, de 260 caractères au plus, sans / : \\ ni caractère de contrôle.'],
  busy: ['Busy right now: try again in a moment.', 'Occupé pour l’instant : réessayez dans un moment.'],
  local_space: ['Not enough space on this computer for that (512 MB are kept free).', 'Pas assez de place sur cet ordinateur pour cela (512 Mo restent libres).'],
  known_folders_only: ['Only the suggested folders can be backed up on this installation.', 'Seuls les dossiers suggérés peuvent être sauvegardés sur cette installation.'],
  invalid_key: ['That suggested folder is not valid.', 'Ce dossier suggéré n’est pas valide.'],
  invalid_enabled: ['The on/off choice is not valid.', 'Le choix activé/désactivé n’est pas valide.'],
  unknown_backup: ['That backup no longer exists.', 'Cette sauvegarde n’existe plus.'],
  not_a_folder: ['That is a file, not a folder.', 'C’est un fichier, pas un dossier.'],
  system_folder: ['System folders cannot be used.', 'Les dossiers du système ne peuvent pas être utilisés.'],
  network_folder: ['Network folders cannot be backed up.', 'Les dossiers réseau ne peuvent pas être sauvegardés.'],
  overlaps_sync_root: ['That folder is inside or around your drive folder.', 'Ce dossier est dans votre dossier drive, ou le contient.'],
  already_added: ['That folder is already backed up.', 'Ce dossier est déjà sauvegardé.'],
  overlaps_backup: ['That folder is inside or around a folder already backed up.', 'Ce dossier est dans un dossier déjà sauvegardé, ou le contient.'],
  no_space: ['There is not enough room left on the drive.', 'Il ne reste pas assez de place sur le drive.'],
  fixed_location: ['The drive folder’s place is fixed on this installation.', 'L’emplacement du dossier drive est fixé sur cette installation.'],
  sign_in_first: ['Sign in first.', 'Connectez-vous d’abord.'],
  not_local: ['The folder must be on a disk of this computer, not a network share.', 'Le dossier doit être sur un disque de cet ordinateur, pas sur le réseau.'],
  not_fixed: ['The folder cannot be on a removable disk.', 'Le dossier ne peut pas être sur un disque amovible.'],
  not_supported_fs: ['That disk’s file system is not supported.', 'Le système de fichiers de ce disque n’est pas pris en charge.'],
  too_long: ['That folder’s path is too long.', 'Le chemin de ce dossier est trop long.'],
  in_known_folder: ['The drive folder cannot be inside Documents, Pictures or a similar folder.', 'Le dossier drive ne peut pas être dans Documents, Images ou un dossier semblable.'],
  in_sync_root: ['That place is already inside a synced folder.', 'Cet emplacement est déjà dans un dossier synchronisé.'],
  link_on_path: ['A symbolic link is on the way to that folder.', 'Un lien symbolique se trouve sur le chemin de ce dossier.'],
  access_denied: ['This app is not allowed to read or write there.', 'L’application n’a pas le droit de lire ou d’écrire là.'],
  not_empty: ['That folder is not empty.', 'Ce dossier n’est pas vide.'],
  not_saved: ['Could not save your choice; try again.', 'Impossible d’enregistrer votre choix ; réessayez.'],
  IOException: ['The file could not be written.', 'Le fichier n’a pas pu être écrit.'],
  UnauthorizedAccessException: ['Not allowed to write there.', 'Pas le droit d’écrire là.'],
  // status reasons and holds
  paused_offline: ['No connection', 'Pas de connexion'], paused_over_data_limit: ['Over the data limit', 'Limite de données dépassée'],
  paused_roaming: ['Roaming', 'En itinérance'], paused_metered: ['Metered connection', 'Connexion limitée'],
  paused_saving_energy: ['Saving energy', 'Économie d’énergie'], paused_by_hand: ['Paused by you', 'Mis en pause par vous'],
  paused_quota_full: ['Your storage is full', 'Votre stockage est plein'], paused_read_only: ['Your account is read-only', 'Votre compte est en lecture seule'],
  paused_account_suspended: ['Your account is suspended', 'Votre compte est suspendu'], paused: ['Paused', 'En pause'],
  // account refusals
  signed_out: ['You are signed out.', 'Vous êtes déconnecté.'], account_restricted: ['Your account is restricted.', 'Votre compte est restreint.'],
  quota_exceeded: ['Your storage is full.', 'Votre stockage est plein.'], storage_not_ready: ['Your storage is not ready yet.', 'Votre stockage n’est pas encore prêt.'],
  grace_download_expired: ['The time to download your files has ended.', 'Le délai pour télécharger vos fichiers est terminé.'],
  path_too_long: ['Path too long for this computer', 'Chemin trop long pour cet ordinateur'],
  name_unsupported: ['Name not possible here (\\ or a character that is not text)', 'Nom impossible ici (\\ ou caractère qui n’est pas du texte)'],
  conflict: ['Changed here and on the drive: both copies are kept', 'Modifié ici et sur le drive : les deux copies sont gardées'],
  file_in_use: ['In use by another program: tried again later', 'Utilisé par un autre programme : nouvel essai plus tard'],
  parent_missing: ['Its folder is not on this computer yet', 'Son dossier n’est pas encore sur cet ordinateur'],
  name_too_long: ['Name too long for this computer', 'Nom trop long pour cet ordinateur'], name_taken: ['Another item already has this name', 'Un autre élément porte déjà ce nom'],
  case_conflict: ['Another item has the same name up to capitals', 'Un autre élément a le même nom, aux majuscules près'], disk_error: ['Could not be written on this computer', 'N’a pas pu être écrit sur cet ordinateur'],
};

// Sign-in and connection troubles.
const TR = {
  unpackaged: ['This copy of the app is not installed properly.', 'Cette copie de l’application n’est pas installée correctement.'],
  unreachable: ['The drive cannot be reached.', 'Le drive est injoignable.'], timeout: ['The drive took too long to answer.', 'Le drive a mis trop longtemps à répondre.'],
  sign_in_failed: ['Sign-in failed.', 'La connexion a échoué.'], access_denied: ['This account may not use the app.', 'Ce compte ne peut pas utiliser l’application.'],
  other_account: ['This folder belongs to another account.', 'Ce dossier appartient à un autre compte.'], failed: ['Something went wrong.', 'Une erreur est survenue.'],
  session_ended: ['Your session ended: sign in again.', 'Votre session a pris fin : reconnectez-vous.'],
  sign_in_abandoned: ['Sign-in was not finished.', 'La connexion n’a pas été terminée.'], account_suspended: ['Your account is suspended.', 'Votre compte est suspendu.'],
  drive_refused: ['The drive refused this app.', 'Le drive a refusé l’application.'], root_missing: ['Your drive folder is missing.', 'Votre dossier drive est introuvable.'],
  other_installation: ['Another installation of the app is using this account.', 'Une autre installation de l’application utilise ce compte.'],
  other_family: ['Another sync app uses this folder.', 'Une autre application de synchro utilise ce dossier.'],
};

// Update check states.
const U = {
  unpackaged: ['Updates come with your system’s packages.', 'Les mises à jour viennent avec les paquets du système.'],
  unmanaged: ['Updates are managed by your system.', 'Les mises à jour sont gérées par votre système.'],
  up_to_date: ['You have the latest version.', 'Vous avez la dernière version.'], available: ['A new version is ready.', 'Une nouvelle version est prête.'],
  required: ['A new version is required.', 'Une nouvelle version est nécessaire.'], failed: ['The update check failed.', 'La recherche de mise à jour a échoué.'],
};

let L = 0, st = null, setup = null, seq = 0, snoozed = false, note = [''];
const kept = { hours: 1, erase: false };
const waiting = new Map();
const data = { activity: [], problems: [], transfers: [], backups: null, estimates: {}, pick: null, links: null, settings: null,
  folders: null, sub: {}, open: new Set(), space: null, freed: null, avatar: null, update: null };
const keys = {};
const $ = id => document.getElementById(id);
const t = k => (S[k] || [k])[L];
const word = (table, c) => (table[c] ? table[c][L] : c);
const err = c => (E[c] ? E[c][L] : t('unexpected') + ' (' + c + ')');
const esc = v => String(v ?? '').replace(/[&<>"']/g, c => '&#' + c.charCodeAt(0) + ';');
const loc = () => (L ? 'fr' : 'en');
const num = n => Number(n || 0).toLocaleString(loc());
const when = iso => (iso ? new Date(iso).toLocaleString(loc(), { dateStyle: 'medium', timeStyle: 'short' }) : '');
const btn = (act, label, arg, cls) => `<button data-act="${act}"${arg === undefined ? '' : ` data-arg="${esc(arg)}"`}${cls ? ` class="${cls}"` : ''}>${esc(label)}</button>`;

function size(b) {
  const u = L ? ['o', 'Ko', 'Mo', 'Go', 'To'] : ['B', 'KB', 'MB', 'GB', 'TB'];
  let i = 0; b = Number(b || 0);
  while (b >= 1024 && i < 4) { b /= 1024; i++; }
  return b.toLocaleString(loc(), { maximumFractionDigits: i ? 1 : 0 }) + ' ' + u[i];
}

function duration(s) {
  const m = Math.ceil((s || 0) / 60);
  if (m < 60) return m + ' min';
  const h = Math.round(m / 60);
  return h < 48 ? h + ' h' : Math.round(h / 24) + (L ? ' j' : ' d');
}

// ---- Transport ----

function ask(kind, payload) {
  return new Promise(resolve => {
    // A string: the host reads the id as one and echoes it unchanged.
    const id = 'm' + ++seq;
    waiting.set(id, resolve);
    window.chrome.webview.postMessage(payload === undefined ? { id, kind } : { id, kind, payload });
  });
}

function receive(m) {
  if (!m || typeof m !== 'object') return;
  if (m.id !== undefined && m.id !== null) {
    const done = waiting.get(m.id);
    waiting.delete(m.id);
    if (done) done(m);
    return;
  }
  if (m.kind === 'status') onStatus(m.payload);
  else if (m.kind === 'transfers') { data.transfers = (m.payload && m.payload.items) || []; paint('transfers'); }
  else if (m.kind === 'navigate' && m.payload && VIEWS.includes(m.payload.view)) location.hash = m.payload.view === 'activity' ? '' : '#/' + m.payload.view;
}

// One request from a control: the control waits, the reply is shown, and a refusal is said in words.
async function run(kind, payload, b) {
  if (b) b.disabled = true;
  const r = await ask(kind, payload);
  if (b) b.disabled = false;
  if (r.error) { say(err(r.error), true); return null; }
  if (r.kind === 'status') onStatus(r.payload);
  else if (r.kind === 'setup') onSetup(r.payload);
  else if (r.kind === 'backups') onBackups(r.payload);
  else if (r.kind === 'settings') { data.settings = r.payload; paint('settings'); }
  return r;
}

// The last reply's words, shown under the header and in the overlay while it is up.
function say(text, bad) {
  if (text !== undefined) note = [text, bad];
  document.querySelectorAll('.note').forEach(n => {
    n.textContent = note[0];
    n.className = 'note' + (note[1] ? ' bad' : '');
    n.hidden = !note[0];
  });
}

// ---- State from the host ----

function onStatus(s) {
  if (!s) return;
  const lang = s.locale === 'fr' ? 1 : 0, first = !st, changed = lang !== L;
  st = s; L = lang;
  document.documentElement.lang = loc();
  if (setup && setup.pending) ask('setup').then(r => r.payload && onSetup(r.payload));
  // A full redraw fetches everything anyway; otherwise only the lists whose key moved.
  const whole = first || changed;
  refetch(whole, 'activity_seq', 'activity', fetchActivity);
  refetch(whole, 'problems_key', 'activity', fetchProblems, 'long_paths_key');
  refetch(whole, 'avatar_key', 'account', fetchAvatar);
  refetch(whole, 'backup_pending', 'backup', () => run('backups'), 'backup_failed');
  if (whole) show(); else { header(); ['banner', 'status', 'held', 'account', 'about'].forEach(paint); }
}

// Refetches a list when its key moved, but only while the view that shows it is up.
function refetch(whole, key, on, go, other) {
  const v = String(st[key]) + (other ? '/' + st[other] : '');
  if (!whole && keys[key] !== v && current() === on) go();
  keys[key] = v;
}

function onSetup(p) {
  // A reminder asked for earlier leaves the page open behind a button, unless folders still hold the downloads back.
  if (!setup && p.reminded && !p.folders_pending) snoozed = true;
  const moved = !setup || setup.phase !== p.phase;
  setup = p;
  if (!p.pending) snoozed = false;
  if (p.pending && (p.folders_pending) && (!data.folders || moved)) fetchFolders();
  if (p.pending && (p.phase === 'ready' || p.phase === 'preparing') && (!data.backups || moved)) ask('backups').then(r => r.payload && onBackups(r.payload));
  if (p.cancelled) say(t('cancelled'));
  drawSetup();
  paint('status');
}

function onBackups(p) {
  data.backups = p;
  if (p.cancelled) say(t('cancelled'));
  paint('backups'); paint('suggestions');
}

// ---- Router ----

const current = () => { const v = location.hash.replace(/^#\/?/, ''); return VIEWS.includes(v) ? v : 'activity'; };

const LAYOUT = {
  activity: ['banner', 'status', 'held', 'transfers', 'problems', 'log'],
  backup: ['backups', 'suggestions'],
  links: ['links'],
  settings: ['settings', 'folders', 'space'],
  account: ['account'],
  about: ['about'],
  help: ['help'],
};

function header() {
  $('nav').innerHTML = VIEWS.map(v => `<a href="#/${v === 'activity' ? '' : v}"${v === current() ? ' class="on"' : ''}>${esc(t(v))}</a>`).join('');
  if (!st) { $('state').textContent = ''; return; }
  const reason = st.reason || st.hold;
  $('state').textContent = t(st.activity) + (reason ? ' — ' + word(E, reason) : '');
}

function show() {
  const v = current();
  document.title = 'Miritia Drive — ' + t(v);
  header();
  $('view').innerHTML = LAYOUT[v].map(p => `<section data-part="${p}"></section>`).join('');
  LAYOUT[v].forEach(paint);
  drawSetup();
  if (!st) return;
  if (v === 'activity') { fetchActivity(); fetchProblems(); run('transfers').then(r => { if (r) { data.transfers = r.payload.items || []; paint('transfers'); } }); }
  if (v === 'backup') run('backups');
  if (v === 'links') fetchLinks();
  if (v === 'settings') { run('settings'); fetchFolders(); }
  if (v === 'account') fetchAvatar();
}

function paint(part) {
  document.querySelectorAll(`[data-part="${part}"]`).forEach(el => {
    const h = PARTS[part](!!el.closest('#setup'));
    el.hidden = !h;
    el.innerHTML = h;
  });
}

async function fetchActivity() {
  const r = await run('activity', { limit: 50 });
  if (r) { data.activity = r.payload.items || []; paint('log'); }
}

async function fetchProblems() {
  const r = await run('problems');
  if (r) { data.problems = r.payload.items || []; paint('problems'); }
}

async function fetchAvatar() {
  const r = await ask('avatar');
  data.avatar = r.payload && typeof r.payload.data === 'string' && r.payload.data.startsWith('data:image/') ? r.payload.data : null;
  paint('account');
}

async function fetchFolders(parent) {
  const r = await run('synced-folders', parent ? { parent } : undefined);
  if (!r) return;
  if (parent) data.sub[parent] = r.payload; else data.folders = r.payload;
  paint('folders');
}

async function fetchLinks() {
  data.links = null; paint('links');
  try {
    const r = await fetch(LINKS_API, { headers: { Accept: 'application/json' } });
    if (!r.ok) { data.links = { error: r.status }; paint('links'); return; }
    const j = await r.json();
    data.links = { items: Array.isArray(j) ? j : (j.items || j.links || []) };
  } catch (e) { data.links = { error: 502 }; }
  paint('links');
}

function httpWords(code) {
  const w = {
    401: ['You are signed out: sign in to see your links.', 'Vous êtes déconnecté : connectez-vous pour voir vos liens.'],
    403: ['Your account may not share links.', 'Votre compte ne peut pas partager de liens.'],
    404: ['Shared links are not available from this drive.', 'Les liens partagés ne sont pas disponibles sur ce drive.'],
    413: ['The answer was too large.', 'La réponse était trop volumineuse.'],
    502: ['The drive cannot be reached.', 'Le drive est injoignable.'],
  }[code];
  return w ? w[L] : (L ? 'Le drive a répondu ' : 'The drive answered ') + code;
}

// ---- Parts ----

const estimateText = e => `${num(e.files)} ${t('files')}, ${size(e.bytes)} — <span class="${e.fits && !e.too_large ? 'ok' : 'bad'}">${e.too_large ? t('too_large') : e.fits ? t('fits') : t('no_fit')}</span>`
  + ` (${size(e.available_bytes)} ${t('available')}) — ${t('about_t')} ${duration(e.seconds)}${e.rate_is_limit ? ' ' + t('at_limit') : ''}`;

function folderTree(p) {
  if (!p) return `<p class="mute">${t('loading')}</p>`;
  return `<ul class="tree">${(p.folders || []).map(f => `<li><label><input type="checkbox" data-chg="folder" data-arg="${esc(f.id)}"${f.checked ? ' checked' : ''}> ${esc(f.name)}`
    + ` <small>${size(f.bytes)}, ${num(f.files)} ${t('files')}${f.inherited ? ' ' + t('inherited') : ''}</small></label>`
    + (f.has_folders ? (data.open.has(f.id) ? folderTree(data.sub[f.id]) : ' ' + btn('expand', '▸', f.id, 'small')) : '') + '</li>').join('')}</ul>`;
}

const PARTS = {
  banner() {
    const b = st && st.service_status && st.service_status.banner;
    if (!b) return '';
    document.querySelector('[data-part=banner]').className = 'banner ' + esc(b.tone);
    const svc = (b.services || []).map(x => t(x)).join(', ');
    return `<h2>${esc(t(b.level))} <small>${esc(t(b.phase))}</small></h2><p>${esc(svc)}${b.starts_at ? ' — ' + t('from') + ' ' + when(b.starts_at) : ''}${b.ends_at ? ' ' + t('to') + ' ' + when(b.ends_at) : ''}</p>`
      + btn('open-status-page', t('status_page'));
  },
  status() {
    if (!st) return `<p>${window.chrome && window.chrome.webview ? t('loading') : t('no_bridge')}</p>`;
    const s = st, rows = [];
    let h = `<h2>${esc(t(s.activity))}${s.reason ? ' <small>' + esc(word(E, s.reason)) + '</small>' : ''}</h2>`;
    if (s.trouble) h += `<p class="bad">${esc(word(TR, s.trouble))}</p>`;
    if (s.refusal) h += `<p class="bad">${esc(word(E, s.refusal))}</p>`;
    if (s.awaiting_browser) h += `<p>${t('awaiting')} ${btn('cancel-sign-in', t('cancel_sign_in'))}</p>`;
    if (s.downloads_suspended) h += `<p class="warn">${t('suspended')}</p>`;
    if (s.grace_download_until) h += `<p class="warn">${t('grace_dl')} ${when(s.grace_download_until)}</p>`;
    if (s.grace_delete_at) h += `<p class="bad">${t('grace_del')} ${when(s.grace_delete_at)}</p>`;
    for (const k of ['pending', 'queued', 'failed', 'missing', 'unsyncable']) if (s[k]) rows.push(`${num(s[k])} ${t(k)}`);
    if (rows.length) h += `<p>${rows.join(' · ')}</p>`;
    if (s.last_synced_at) h += `<p class="mute">${t('last_synced')} ${when(s.last_synced_at)}</p>`;
    if (s.paused && s.paused_until) h += `<p class="mute">${t('paused_until')} ${when(s.paused_until)}</p>`;
    h += '<div class="row">';
    if (s.activity === 'signed-out') h += btn('sign-in', t('sign_in'), undefined, 'main');
    else if (s.paused) h += btn('resume', t('resume'), undefined, 'main');
    else h += btn('pause', t('pause')) + ` ${t('for_h')} <select data-chg="keep" data-arg="hours">${[1, 2, 4, 8, 24].map(n => `<option${kept.hours == n ? ' selected' : ''}>${n}</option>`).join('')}</select> ${t('hours')}`;
    if (s.root) h += btn('open-folder', t('open_folder'));
    if (setup && setup.pending && snoozed) h += btn('unsnooze', t('finish_setup'));
    return h + '</div>';
  },
  held() {
    if (!st || !st.held_deletions) return '';
    return `<p class="warn">${num(st.held_deletions)} (${size(st.held_bytes)}) ${t('held')}</p><div class="row">${btn('confirm-deletions', t('confirm_del'))}${btn('restore-deletions', t('restore_del'), undefined, 'main')}</div>`;
  },
  transfers() {
    if (!data.transfers.length) return '';
    return `<h2>${t('transfers')}</h2><ul class="list">${data.transfers.map(x => `<li><span>${t(x.direction)}</span><span class="grow">${esc(x.name)} <small>${esc(x.path)}</small></span>`
      + `<progress max="${Number(x.total) || 1}" value="${Number(x.bytes) || 0}"></progress><small>${size(x.bytes)} / ${size(x.total)}</small></li>`).join('')}</ul>`;
  },
  problems() {
    if (!data.problems.length) return '';
    return `<h2>${t('problems')}</h2><ul class="list">${data.problems.map(p => `<li><span class="grow">${esc(p.path)}<br><small class="${p.state === 'warning' ? 'warn' : 'bad'}">${esc(p.code ? word(E, p.code) : t(p.state))}</small></span>`
      + (p.id ? btn('retry', t('retry'), p.id) : '') + btn('open-folder', t('open_folder'), p.path.replace(/^\//, '')) + '</li>').join('')}</ul>`;
  },
  log() {
    return `<h2>${t('recent')}</h2>` + (data.activity.length ? `<ul class="list">${data.activity.map(a => `<li><span>${t(a.direction)}</span><span class="grow">${esc(a.name)} <small>${S[a.kind] ? t(a.kind) + ' · ' : ''}${esc(a.path)}</small>`
      + `${a.outcome === 'failed' ? `<br><small class="bad">${esc(a.code ? word(E, a.code) : t('failed'))}</small>` : ''}</span><small>${a.size ? size(a.size) + ' · ' : ''}${when(a.at)}</small></li>`).join('')}</ul>` : `<p class="mute">${t('none')}</p>`);
  },
  backups() {
    const b = data.backups;
    if (!b) return `<p class="mute">${t('loading')}</p>`;
    let h = `<h2>${t('backups')}</h2><ul class="list">${(b.items || []).map(f => `<li><label><input type="checkbox" data-chg="backup-toggle" data-arg="${f.id}"${f.enabled ? ' checked' : ''}> ${t('enabled')}</label>`
      + `<span class="grow">${esc(f.name)} <small>${esc(f.path)} → ${esc(f.remote_path)}</small><br><small>${esc(t(f.phase))} · ${num(f.files)} ${t('files')}, ${size(f.bytes)}`
      + `${f.pending ? ' · ' + num(f.pending) + ' ' + t('pending') : ''}${f.failed ? ' · <span class="bad">' + num(f.failed) + ' ' + t('failed') + '</span>' : ''}`
      + `${f.last_run_at ? ' · ' + t('last_run') + ' ' + when(f.last_run_at) : ''}${f.code ? ' · <span class="bad">' + esc(word(E, f.code)) + '</span>' : ''}</small>`
      + `${data.estimates['b' + f.id] ? '<br><small>' + estimateText(data.estimates['b' + f.id]) + '</small>' : ''}</span>`
      + btn('backup-estimate', t('estimate'), f.id) + btn('backup-remove', t('remove'), f.id) + '</li>').join('') || `<li class="mute">${t('none')}</li>`}</ul>`;
    h += `<div class="row">${btn('backup-pick', t('pick'))}</div>`;
    const p = data.pick;
    if (p) h += `<p>${esc(p.name)} <small>${esc(p.path)}</small><br><small>${estimateText(p.estimate)}</small></p><div class="row">${btn('backup-add-picked', t('add_picked'), undefined, 'main')}</div>`;
    return h;
  },
  suggestions(inSetup) {
    const b = data.backups;
    if (!b || !(b.suggestions || []).length) return '';
    return `${inSetup ? '' : '<h2>' + t('suggestions') + '</h2>'}<ul class="list">${b.suggestions.map(k => `<li><span class="grow">${esc(k.name)} <small>${esc(k.path)}</small>`
      + `${data.estimates['k' + k.key] ? '<br><small>' + estimateText(data.estimates['k' + k.key]) + '</small>' : ''}</span>`
      + (k.added ? `<small class="ok">${t('added')}</small>` : btn('setup-estimate', t('estimate'), k.key) + btn('backup-add', t('add'), k.key)) + '</li>').join('')}</ul>`;
  },
  links() {
    const l = data.links;
    let h = `<h2>${t('links')}</h2>`;
    if (!l) h += `<p class="mute">${t('loading')}</p>`;
    else if (l.error) h += `<p class="bad">${esc(httpWords(l.error))}</p>`;
    else h += `<ul class="list">${l.items.map(x => `<li><span class="grow">${esc(x.name || x.path || '')} ${/^https?:/.test(x.url) ? `<a href="${esc(x.url)}">${esc(x.url)}</a>` : esc(x.url)}`
      + `${x.expires_at || x.expiresAt ? `<br><small>${t('expires')} ${when(x.expires_at || x.expiresAt)}</small>` : ''}</span>${x.id ? btn('revoke', t('revoke'), x.id) : ''}</li>`).join('') || `<li class="mute">${t('none')}</li>`}</ul>`;
    return h + `<div class="row">${btn('links-reload', t('reload'))}${st && st.drive_url ? btn('open-url', t('link_open'), st.drive_url + '/links') : ''}</div>`;
  },
  settings() {
    const s = data.settings;
    if (!s) return `<p class="mute">${t('loading')}</p>`;
    const box = (f, off) => `<label><input type="checkbox" data-chg="set" data-arg="${f}"${s[f] ? ' checked' : ''}${off ? ' disabled' : ''}> ${t(f)}${off ? ' <small>' + t('locked') + '</small>' : ''}</label>`;
    return `<h2>${t('settings')}</h2>${box('start_on_login', s.start_on_login_locked)}${box('pause_on_metered')}${box('pause_on_battery_saver')}${box('notifications')}`
      + `<label>${t('language')} <select data-chg="set" data-arg="language">${['auto', 'fr', 'en'].map(v => `<option value="${v}"${s.language === v ? ' selected' : ''}>${v === 'auto' ? t('auto') : v === 'fr' ? 'Français' : 'English'}</option>`).join('')}</select></label>`
      + ['upload_limit_kbps', 'download_limit_kbps'].map(f => `<label>${t(f)} <input type="number" min="0" step="1" id="f-${f}" value="${Number(s[f]) || 0}"></label>`).join('')
      + `<label>${t('exclusions')}<textarea id="f-exclusions">${esc((s.exclusions || []).join('\n'))}</textarea></label><div class="row">${btn('save-settings', t('save'), undefined, 'main')}</div>`;
  },
  folders(inSetup) {
    const p = data.folders;
    let h = inSetup ? '' : `<h2>${t('folders')}</h2>`;
    if (p) {
      if (p.full_copy && ![p, ...Object.values(data.sub)].some(x => (x.folders || []).some(f => !f.checked))) h += `<p>${t('full_copy')}</p>`;
      h += `<p class="mute">${p.free_bytes != null ? size(p.free_bytes) + ' ' + t('free') : ''}${p.selected_bytes != null ? ' · ' + size(p.selected_bytes) + ' ' + t('selected') : ''}</p>`;
    }
    return h + folderTree(p);
  },
  space() {
    const s = data.space, f = data.freed;
    let h = `<h2>${t('space')}</h2>`;
    if (s) h += `<p>${size(s.hydrated_bytes)} ${t('downloaded')} (${num(s.files)} ${t('files')}) · ${size(s.pinned_bytes)} ${t('pinned')}</p>`
      + `<ul class="list">${(s.pinned || []).map(x => `<li><span class="grow">${esc(x.path)}</span><small>${size(x.bytes)}</small></li>`).join('')}</ul>`;
    if (f) h += `<p>${size(f.freed_bytes)} ${t('freed')} (${num(f.files)} ${t('files')}, ${num(f.skipped)} ${t('skipped')})</p>`;
    return h + `<div class="row">${btn('local-space', t('measure'))}${btn('free-space', t('free_space'))}${btn('open-folder', t('open_folder'))}</div>`;
  },
  account() {
    if (!st) return '';
    const s = st, q = s.quota_bytes;
    let h = (data.avatar ? `<img class="avatar" alt="" src="${esc(data.avatar)}">` : '<div class="avatar none"></div>') + `<h2>${esc(s.name || t('account'))}</h2><dl>`;
    const row = (k, v) => (v ? `<dt>${t(k)}</dt><dd>${v}</dd>` : '');
    h += row('account', esc(s.account)) + row('plan', esc(s.plan))
      + row('quota', q ? `<progress max="${q}" value="${s.used_bytes || 0}"></progress> ${size(s.used_bytes)} ${t('of')} ${size(q)}` : s.used_bytes ? size(s.used_bytes) : '')
      + row('hold', s.hold ? `<span class="bad">${esc(word(E, s.hold))}</span>` : '') + row('status', s.refusal ? `<span class="bad">${esc(word(E, s.refusal))}</span>` : '')
      + row('grace_dl', when(s.grace_download_until)) + row('grace_del', when(s.grace_delete_at))
      + row('device', esc(s.device)) + row('folder', esc(s.root)) + '</dl>';
    if (s.trouble) h += `<p class="bad">${esc(word(TR, s.trouble))}</p>`;
    h += '<div class="row">';
    if (s.activity === 'signed-out') h += btn('sign-in', t('sign_in'), undefined, 'main');
    if (s.awaiting_browser) h += btn('cancel-sign-in', t('cancel_sign_in'));
    if (s.account_url) h += btn('open-url', t('manage'), s.account_url);
    h += '</div>';
    if (s.activity !== 'signed-out') h += `<label><input type="checkbox" data-chg="keep" data-arg="erase"${kept.erase ? ' checked' : ''}> ${t('erase')}</label><div class="row">${btn('sign-out', t('sign_out'))}</div>`;
    return h;
  },
  about() {
    if (!st) return '';
    const u = data.update;
    let h = `<h2>Miritia Drive</h2><dl><dt>${t('version')}</dt><dd>${esc(st.version)}</dd><dt>${t('device')}</dt><dd>${esc(st.device)}</dd></dl>`;
    if (st.other_publisher || st.other_version) h += `<p class="warn">${t('other_app')}: ${esc(st.other_publisher)} ${esc(st.other_version)}</p>`;
    if (u) h += `<p class="${u.state === 'failed' ? 'bad' : ''}">${esc(word(U, u.state))}${u.code ? ' <small>(' + esc(u.code) + ')</small>' : ''}</p>`;
    h += `<div class="row">${btn('update-check', t('check_update'))}${u && (u.state === 'available' || u.state === 'required') ? btn('update-install', t('install'), undefined, 'main') : ''}</div>`;
    return h + `<div class="row">${btn('export-diagnostics', t('export'))}${btn('open-log', t('open_log'))}${btn('open-status-page', t('status_page'))}</div>`;
  },
  help() {
    return `<h2>${t('help')}</h2><p>${t('help_text')}</p><div class="row">${st && st.drive_url ? btn('open-url', t('drive_site'), st.drive_url) : ''}`
      + `${btn('export-diagnostics', t('export'))}${btn('open-log', t('open_log'))}</div>`;
  },
};

// ---- First-run overlay ----

function drawSetup() {
  const p = setup, on = !!(p && p.pending && !snoozed);
  $('setup').hidden = !on;
  if (!on) return;
  let h = '';
  const back = btn('setup-cancel-sign-in', t('cancel_sign_in')) + btn('setup-switch-account', t('switch_account'));
  if (p.phase === 'welcome') h = `<h2>${t('welcome')}</h2><p>${t('welcome_t')}</p><div class="row">${btn('setup-sign-in', t('sign_in'), undefined, 'main')}</div>`;
  else if (p.phase === 'signing_in') h = `<h2>${t('welcome')}</h2><p>${t('awaiting')}</p><div class="row">${back}</div>`;
  else if (p.phase === 'location') {
    const l = p.location || {};
    h = `<h2>${t('where')}</h2>`;
    if (l.path) h += `<p><strong>${esc(l.path)}</strong>${l.default ? ' <small>(' + t('default_t') + ')</small>' : ''}<br><small>${l.free_bytes != null ? size(l.free_bytes) + ' ' + t('free') : ''}</small></p>`;
    if (l.refusal) h += `<p class="bad">${esc(err(l.refusal))}</p>`;
    h += `<div class="row">${l.path && !l.refusal ? btn('setup-location', t('use_this'), undefined, 'main') : ''}${l.default ? '' : btn('setup-default-location', t('use_default'))}${btn('setup-pick-location', t('choose_other'))}</div><div class="row">${back}</div>`;
  } else {
    h = `<h2>${p.phase === 'ready' ? t('ready') : t('preparing')}</h2>`;
    if (p.folders_pending) h += `<h3>${t('choose_folders')}</h3><div data-part="folders"></div><div class="row">${btn('setup-folders', t('continue'), undefined, 'main')}</div>`;
    else h += `<h3>${t('backup_t')}</h3><div data-part="suggestions"></div><div class="row">${p.reminded ? '' : btn('setup-reminded', t('remind'))}${btn('setup-done', t('finish'), undefined, 'main')}</div>`;
  }
  $('setup-box').innerHTML = '<p class="note" hidden></p>' + h;
  ['folders', 'suggestions'].forEach(paint);
  say();
}

// ---- Controls ----

const simple = ['sign-in', 'cancel-sign-in', 'resume', 'confirm-deletions', 'restore-deletions', 'open-status-page', 'open-log',
  'setup-sign-in', 'setup-cancel-sign-in', 'setup-switch-account', 'setup-default-location', 'setup-pick-location', 'setup-location', 'setup-folders'];

const ACT = {
  async pause(a, b) { await run('pause', { hours: Number(kept.hours) }, b); },
  async retry(id, b) { if (await run('retry', { id }, b)) { say(t('done')); fetchProblems(); } },
  async 'open-folder'(path, b) { await run('open-folder', path ? { path } : undefined, b); },
  async 'open-url'(url, b) { await run('open-url', { url }, b); },
  async 'sign-out'(a, b) { if (await run('sign-out', { erase: kept.erase }, b)) kept.erase = false; },
  async 'backup-add'(key, b) { if (await run('backup-add', { key }, b)) say(t('done')); },
  async 'backup-remove'(id, b) { await run('backup-remove', { id: Number(id) }, b); },
  async 'backup-estimate'(id, b) { const r = await run('backup-estimate', { id: Number(id) }, b); if (r) { data.estimates['b' + id] = r.payload; paint('backups'); } },
  async 'setup-estimate'(key, b) { const r = await run('setup-estimate', { key }, b); if (r) { data.estimates['k' + key] = r.payload; paint('suggestions'); } },
  async 'backup-pick'(a, b) { const r = await run('backup-pick', undefined, b); if (r) { data.pick = r.payload.cancelled ? null : r.payload; if (r.payload.cancelled) say(t('cancelled')); paint('backups'); } },
  async 'backup-add-picked'(a, b) { if (await run('backup-add-picked', undefined, b)) { data.pick = null; paint('backups'); say(t('done')); } },
  async 'setup-reminded'(a, b) { if (await run('setup-reminded', undefined, b)) { snoozed = true; drawSetup(); paint('status'); } },
  async 'setup-done'(a, b) { await run('setup-done', undefined, b); },
  unsnooze() { snoozed = false; drawSetup(); },
  async expand(id) { data.open.add(id); paint('folders'); await fetchFolders(id); },
  async 'local-space'(a, b) { const r = await run('local-space', undefined, b); if (r) { data.space = r.payload; paint('space'); } },
  async 'free-space'(a, b) { const r = await run('free-space', undefined, b); if (r) { data.freed = r.payload; paint('space'); } },
  async 'save-settings'(a, b) {
    await run('set-settings', {
      upload_limit_kbps: Number($('f-upload_limit_kbps').value), download_limit_kbps: Number($('f-download_limit_kbps').value),
      exclusions: $('f-exclusions').value.split('\n').map(x => x.trim()).filter(Boolean),
    }, b) && say(t('done'));
  },
  async 'update-check'(a, b) { const r = await run('update-check', undefined, b); if (r) { data.update = r.payload; paint('about'); } },
  async 'update-install'(a, b) { const r = await run('update-install', undefined, b); if (r) { data.update = r.payload; paint('about'); } },
  async 'export-diagnostics'(a, b) { const r = await run('export-diagnostics', undefined, b); if (r) say(r.payload.cancelled ? t('cancelled') : t('saved_as') + ' ' + r.payload.name); },
  'links-reload': fetchLinks,
  async revoke(id, b) {
    b.disabled = true;
    let r = null;
    try { r = await fetch(LINKS_API + '/' + encodeURIComponent(id), { method: 'DELETE' }); } catch (e) { /* said below */ }
    b.disabled = false;
    if (r && r.ok) { say(t('done')); fetchLinks(); } else say(httpWords(r ? r.status : 502), true);
  },
};
for (const k of simple) ACT[k] = async (a, b) => { const r = await run(k, undefined, b); if (r && !(r.payload && r.payload.cancelled)) say(t('done')); };

const CHG = {
  // Choices a status push redraws over are kept here.
  keep(k, el) { kept[k] = el.type === 'checkbox' ? el.checked : el.value; },
  async set(f, el) { if (!await run('set-settings', { [f]: el.type === 'checkbox' ? el.checked : el.value })) paint('settings'); },
  'backup-toggle'(id, el) { run('backup-toggle', { id: Number(id), enabled: el.checked }); },
  async folder(id, el) {
    const r = await run(el.checked ? 'check-folder' : 'uncheck-folder', { id }, el);
    if (!r) el.checked = !el.checked;
    await fetchFolders();
    for (const o of data.open) await fetchFolders(o);
  },
};

document.addEventListener('click', e => {
  const b = e.target.closest('button[data-act]');
  if (b && ACT[b.dataset.act]) { say(''); ACT[b.dataset.act](b.dataset.arg, b); }
});
document.addEventListener('change', e => {
  const el = e.target.closest('[data-chg]');
  if (el && CHG[el.dataset.chg]) { say(''); CHG[el.dataset.chg](el.dataset.arg, el); }
});
window.addEventListener('hashchange', () => { say(''); show(); });

// ---- Start ----

if (window.chrome && window.chrome.webview) {
  window.chrome.webview.addEventListener('message', e => receive(e.data));
  ask('status').then(r => onStatus(r.payload));
  ask('setup').then(r => r.payload && onSetup(r.payload));
}
show();
